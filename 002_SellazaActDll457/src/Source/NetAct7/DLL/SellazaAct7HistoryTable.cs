/*
 * Serves the history records as a cursor table over m_pHistories, with m_pCurrentHistory as the
 * current record and m_iDBPos as its position. Sorting stores the requested types and reloads the
 * table, ignoring field and direction; EditRecord does nothing and reports true. Field reads and
 * writes resolve the field by name and act on m_pCurrentHistory. AddRecord keeps a new history
 * there until it is saved or cancelled.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Act.Framework.Database;
using Act.Framework.Histories;

//
// SellazaAct7HistoryTable: the records of the history table.
//
internal partial class SellazaAct7HistoryTable
{
  //
  // Sort( sTypes, sField, bAscending )
  //
  // Histories are not sorted: the table is read again in the database's order.
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool Sort( String sTypes, String sField, [MarshalAs(UnmanagedType.U1)]bool bAscending )
  {
    // RefreshTable itself passes no filter to Reload; sField and bAscending are not used.
    m_sSortTypes = sTypes;
    Boolean bSuccess = RefreshTable();
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool RefreshTable()
  {
    Boolean bSuccess = Reload( m_pHistories, null );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool EditRecord()
  {
    Boolean bSuccess = true;
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool GetFieldAsBool( String sFieldName )
  {
    Boolean bBool = InternalGetFieldAsBool( GetFieldDescriptor( sFieldName ), m_pCurrentHistory );
    return bBool;
  }

  public override DateTime GetFieldAsDate( String sFieldName )
  {
    DateTime dDate = InternalGetFieldAsDate( GetFieldDescriptor( sFieldName ), m_pCurrentHistory );
    return dDate;
  }

  public override Int32 GetFieldAsInt( String sFieldName )
  {
    Int32 iInt = InternalGetFieldAsInt( GetFieldDescriptor( sFieldName ), m_pCurrentHistory );
    return iInt;
  }

  public override ArrayList GetFieldList()
  {
    ArrayList aFieldList = CreateFieldList( m_pHistories.GetFieldDescriptors() );
    return aFieldList;
  }

  protected override DBFieldDescriptor GetFieldDescriptor( String sFieldName )
  {
    DBFieldDescriptor pFieldDesc = m_pHistories.GetFieldDescriptor( sFieldName );
    return pFieldDesc;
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
    // Starts from the position MoveTo last wrote into m_iDBPos.
    Boolean bSuccess = MoveToPos( m_iDBPos + 1 );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool MoveToPos( Int32 iPos )
  {
    // A null from MoveTo makes m_pCurrentHistory null and the result false, so field reads then
    // have no record.
    m_pCurrentHistory = (History)MoveTo( m_pHistories, iPos, ref m_iDBPos );
    Boolean bSuccess = ( m_pCurrentHistory != null );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool MoveToRecord( String sId )
  {
    Boolean bSuccess = MoveToPos( m_pHistories.IndexOf( sId ) );
    return bSuccess;
  }

  public override String GetFieldAsString( String sFieldName )
  {
    String sValue = InternalGetFieldAsString( GetFieldDescriptor( sFieldName ), m_pCurrentHistory );
    return sValue;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, String sValue )
  {
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), m_pCurrentHistory, sValue );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool AddRecord()
  {
    Boolean bSuccess = true;
    // The new history is held only in m_pCurrentHistory; SetField writes go to it until SaveRecord
    // or CancelRecord.
    m_pCurrentHistory = (History)m_pHistories.CreateRecord();
    m_bAddingRecord = true;
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SaveRecord()
  {
    // m_iDBPos is passed by reference, so the save helper may change the cursor position.
    Boolean bSuccess = SaveListRecord( m_pHistories, m_pCurrentHistory, ref m_iDBPos );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool CancelRecord()
  {
    Boolean bSuccess = true;
    m_pCurrentHistory = (History)CancelListRecord( m_pHistories, m_pCurrentHistory, m_iDBPos );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool DeleteRecord( String sID, [MarshalAs(UnmanagedType.U1)]bool bDeleteChildren )
  {
    Boolean bSuccess = DeleteListRecord( m_pHistories, sID );
    return bSuccess;
  }
};
