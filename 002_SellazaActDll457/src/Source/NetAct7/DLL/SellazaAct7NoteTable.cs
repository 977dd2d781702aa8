/*
 * Presents the Act framework's notes list as a cursor-style table, holding either every note, only
 * the memos or only the other notes. Each override hands m_pNotes and m_pCurrentNote to the shared
 * SellazaAct7Table helpers. A move sets m_pCurrentNote and m_iDBPos through MoveTo, and a field
 * read or write looks the field up in the notes list and acts on m_pCurrentNote, so a successful
 * move or AddRecord has to come first. Sorting stores the order and calls RefreshTable, which
 * clears m_pNotes and loads it again. AddRecord marks a record as being added until SaveRecord
 * appends it or CancelRecord drops it.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Act.Framework.Database;
using Act.Framework.Notes;

//
// SellazaAct7NoteTable: the notes, or with m_bIsMemo the memos.
//
internal partial class SellazaAct7NoteTable
{
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool Sort( String sTypes, String sField, [MarshalAs(UnmanagedType.U1)]bool bAscending )
  {
    m_sSortTypes = sTypes;
    Boolean bSuccess = Sort( sField, bAscending );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool Sort( String sField, [MarshalAs(UnmanagedType.U1)]bool bAscending )
  {
    Boolean bSuccess = SortBy( sField, bAscending );
    return bSuccess;
  }

  //
  // RefreshTable()
  //
  // With m_bSeparateMemos the memo table holds the memos and the note table the other notes.
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool RefreshTable()
  {
    // With m_bSeparateMemos off, every note is taken. With it on, a note is taken when "its type
    // is Memo" matches m_bIsMemo, so the memo table gets exactly the "Memo" notes and the note
    // table gets all others, including notes whose type is null.
    Boolean bSuccess = Reload( m_pNotes, pItem => !m_bSeparateMemos || ( "Memo".Equals( GetFieldDescriptor( "NOTETYPE" ).GetValue( pItem ) ) == m_bIsMemo ) );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref DateTime dValue )
  {
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), m_pCurrentNote, ref dValue );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool GetFieldAsBool( String sFieldName )
  {
    Boolean bBool = InternalGetFieldAsBool( GetFieldDescriptor( sFieldName ), m_pCurrentNote );
    return bBool;
  }

  public override DateTime GetFieldAsDate( String sFieldName )
  {
    DateTime dDate = InternalGetFieldAsDate( GetFieldDescriptor( sFieldName ), m_pCurrentNote );
    return dDate;
  }

  public override Int32 GetFieldAsInt( String sFieldName )
  {
    Int32 iInt = InternalGetFieldAsInt( GetFieldDescriptor( sFieldName ), m_pCurrentNote );
    return iInt;
  }

  public override ArrayList GetFieldList()
  {
    ArrayList aFieldList = CreateFieldList( m_pNotes.GetFieldDescriptors() );
    return aFieldList;
  }

  protected override DBFieldDescriptor GetFieldDescriptor( String sFieldName )
  {
    DBFieldDescriptor pFieldDesc = m_pNotes.GetFieldDescriptor( sFieldName );
    return pFieldDesc;
  }

  public override Int32 GetCount()
  {
    Int32 iCount = m_pNotes.Count;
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
    // Past the last note MoveTo returns null and leaves m_iDBPos alone, so this returns false and
    // clears m_pCurrentNote; the print loops stop on that false.
    Boolean bSuccess = MoveToPos( m_iDBPos + 1 );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool MoveToPos( Int32 iPos )
  {
    m_pCurrentNote = (Note)MoveTo( m_pNotes, iPos, ref m_iDBPos );
    Boolean bSuccess = ( m_pCurrentNote != null );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool MoveToRecord( String sId )
  {
    // When IndexOf gives a negative index for an id that isn't in the loaded list, MoveTo rejects
    // it, so this returns false and m_pCurrentNote becomes null.
    Boolean bSuccess = MoveToPos( m_pNotes.IndexOf( sId ) );
    return bSuccess;
  }

  public override String GetFieldAsString( String sFieldName )
  {
    String sValue = InternalGetFieldAsString( GetFieldDescriptor( sFieldName ), m_pCurrentNote );
    return sValue;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, String sValue )
  {
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), m_pCurrentNote, sValue );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool AddRecord()
  {
    Boolean bSuccess = true;
    m_pCurrentNote = (Note)m_pNotes.CreateRecord();
    m_bAddingRecord = true;
    // NOTETYPE is set from m_bIsMemo so that RefreshTable's filter puts the new record back in
    // this table and not the other one. Its result is ignored, and the method returns true.
    InternalSetField( GetFieldDescriptor( "NOTETYPE" ), m_pCurrentNote, m_bIsMemo ? "Memo" : "Note" );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SaveRecord()
  {
    // For a new record, SaveListRecord appends it to m_pNotes and makes its index m_iDBPos. An
    // exception from Update is logged and gives false, with the record still marked as being
    // added.
    Boolean bSuccess = SaveListRecord( m_pNotes, m_pCurrentNote, ref m_iDBPos );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool CancelRecord()
  {
    Boolean bSuccess = true;
    // After the changes are dropped, the current note becomes the one at the kept m_iDBPos, or
    // null when no note is at that position, as in an empty list.
    m_pCurrentNote = (Note)CancelListRecord( m_pNotes, m_pCurrentNote, m_iDBPos );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool DeleteRecord( String sID, [MarshalAs(UnmanagedType.U1)]bool bDeleteChildren )
  {
    Boolean bSuccess = DeleteListRecord( m_pNotes, sID );
    return bSuccess;
  }
};
