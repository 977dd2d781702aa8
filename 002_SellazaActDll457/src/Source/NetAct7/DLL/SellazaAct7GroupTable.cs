/*
 * Serves the group records as a cursor table over m_pGroups, with m_pGroup as the current group
 * and m_iDBPos as its position, which MoveTo writes back through its ref argument. Field reads and
 * writes resolve the field by name and act on m_pGroup. AddRecord holds a new group in m_pGroup
 * until SaveRecord or CancelRecord hands it to the shared list helpers.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Act.Framework.Database;
using Act.Framework.Groups;

//
// SellazaAct7GroupTable: the records of the group table.
//
internal partial class SellazaAct7GroupTable
{
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool Open()
  {
    Boolean bSuccess = RefreshTable();
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool Sort( String sField, [MarshalAs(UnmanagedType.U1)]bool bAscending )
  {
    Boolean bSuccess = SortBy( sField, bAscending );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool RefreshTable()
  {
    Boolean bSuccess = Reload( m_pGroups, null );
    return bSuccess;
  }

  public override ArrayList GetFieldList()
  {
    ArrayList aFieldList = CreateFieldList( m_pGroups.GetFieldDescriptors() );
    return aFieldList;
  }

  protected override DBFieldDescriptor GetFieldDescriptor( String sFieldName )
  {
    DBFieldDescriptor pFieldDesc = m_pGroups.GetFieldDescriptor( sFieldName );
    return pFieldDesc;
  }

  public override Int32 GetCount()
  {
    Int32 iCount = m_pGroups.Count;
    return iCount;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool MoveFirst()
  {
    Boolean bSuccess = MoveToPos( 0 );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool MoveNext()
  {
    // Starts from the position the last MoveTo wrote back into m_iDBPos.
    Boolean bSuccess = MoveToPos( m_iDBPos + 1 );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool MoveToPos( Int32 iPos )
  {
    // When MoveTo returns null, m_pGroup becomes null too and false is returned.
    m_pGroup = (Group)MoveTo( m_pGroups, iPos, ref m_iDBPos );
    Boolean bSuccess = ( m_pGroup != null );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool MoveToRecord( String sId )
  {
    Boolean bSuccess = MoveToPos( m_pGroups.IndexOf( sId ) );
    return bSuccess;
  }

  public override String GetFieldAsString( String sFieldName )
  {
    String sValue = InternalGetFieldAsString( GetFieldDescriptor( sFieldName ), m_pGroup );
    return sValue;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, String sValue )
  {
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), m_pGroup, sValue );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool AddRecord()
  {
    Boolean bSuccess = true;
    // m_bAddingRecord marks the add; SetField then writes to this unsaved group.
    m_pGroup = (Group)m_pGroups.CreateRecord();
    m_bAddingRecord = true;
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SaveRecord()
  {
    // m_iDBPos is passed by reference, so the save helper may change the cursor position.
    Boolean bSuccess = SaveListRecord( m_pGroups, m_pGroup, ref m_iDBPos );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool CancelRecord()
  {
    Boolean bSuccess = true;
    // m_pGroup takes whatever record the cancel helper hands back.
    m_pGroup = (Group)CancelListRecord( m_pGroups, m_pGroup, m_iDBPos );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool DeleteRecord( String sID, [MarshalAs(UnmanagedType.U1)]bool bDeleteChildren )
  {
    Boolean bSuccess = DeleteListRecord( m_pGroups, sID );
    return bSuccess;
  }
};
