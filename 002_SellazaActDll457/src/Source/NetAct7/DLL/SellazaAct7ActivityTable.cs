/*
 * Serves activities as a cursor table. Each refresh rebuilds the list m_pActivities through a
 * SellazaActivityListSplit, using the stored activity types and date filters, and then orders it
 * by the stored sort field. A new activity is collected in an ActivityTemplate: while
 * m_bAddingRecord is set, CurrentRecord points field access at the template, and SaveRecord
 * schedules the activity from it before the list save. CompleteRecord chains move, clear and save,
 * and only if all three succeed does it write a history entry for the activity.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Database;
using Act.Framework.Histories;
using Act.Framework.MutableEntities;
using ObveLia;

//
// SellazaAct7ActivityTable: the activities of the datebook and to-do tables.
//
internal partial class SellazaAct7ActivityTable
{
  //
  // Construction
  //
  public SellazaAct7ActivityTable( ActFramework pActFW ) : base( pActFW )
  {
    m_pActivity = null;
    m_pActivityTemplate = null;
    m_pActivityListSplit = null;
    m_pActivities = new SellazaAct7Lists.ListManager( pActFW, 'A' );
    // MinValue to MaxValue leaves the date range unrestricted until the filters are changed.
    m_dtStartFilter = DateTime.MinValue;
    m_dtEndFilter = DateTime.MaxValue;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool Open()
  {
    Boolean bSuccess = RefreshTable();
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool Sort( String sTypes, String sField, [MarshalAs(UnmanagedType.U1)]bool bAscending )
  {
    // RefreshTable passes m_sSortTypes to the list split, so these types apply from the next
    // refresh on.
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
  // The activities of the types last sorted by, from m_dtStartFilter to m_dtEndFilter.
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool RefreshTable()
  {
    Boolean bSuccess = false;
    // Emptied before the split is built over it; if building or sorting throws, the error is
    // logged and false is returned.
    m_pActivities.Clear();
    try
    {
      m_pActivityListSplit = new SellazaActivityListSplit( null, null, m_sSortTypes, m_pActivities, m_pActFW, m_dtStartFilter, m_dtEndFilter );
      // Having no stored sort field counts as success without any ordering; ListManager.Sort
      // returns false for a field the activities do not have.
      bSuccess = String.IsNullOrEmpty( m_sSortField ) || m_pActivities.Sort( m_sSortField, m_bSortAscending );
    }
    catch( System.Exception ex )
    {
      Module1.SellazaErrorLogWrite( "RefreshTable(" + m_sSortTypes + ")", ex );
    }
    return bSuccess;
  }

  //
  // The record that fields are read and set on: the template while adding an activity.
  //
  protected MutableEntity CurrentRecord
  {
    // While adding, field reads return the template's values, not those of the activity under the
    // cursor.
    get { return m_bAddingRecord ? (MutableEntity)m_pActivityTemplate : m_pActivity; }
  }

  public override ArrayList GetFieldList()
  {
    ArrayList aFieldList = CreateFieldList( m_pActFW.Activities.GetFieldDescriptors() );
    return aFieldList;
  }

  protected override DBFieldDescriptor GetFieldDescriptor( String sFieldName )
  {
    DBFieldDescriptor pFieldDesc = m_pActFW.Activities.GetFieldDescriptor( sFieldName );
    return pFieldDesc;
  }

  public override Int32 GetCount()
  {
    Int32 iCount = m_pActivities.Count;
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
    Boolean bSuccess = MoveToPos( m_iDBPos + 1 );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool MoveToPos( Int32 iPos )
  {
    m_pActivity = (Activity)MoveTo( m_pActivities, iPos, ref m_iDBPos );
    Boolean bSuccess = ( m_pActivity != null );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool MoveToRecord( String sId )
  {
    // ListManager.IndexOf yields -1 for an unknown id and the last match for a duplicate one.
    Boolean bSuccess = MoveToPos( m_pActivities.IndexOf( sId ) );
    return bSuccess;
  }

  public override String GetFieldAsString( String sFieldName )
  {
    String sValue = InternalGetFieldAsString( GetFieldDescriptor( sFieldName ), CurrentRecord );
    return sValue;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool GetFieldAsBool( String sFieldName )
  {
    Boolean bBool = InternalGetFieldAsBool( GetFieldDescriptor( sFieldName ), CurrentRecord );
    return bBool;
  }

  public override DateTime GetFieldAsDate( String sFieldName )
  {
    DateTime dDate = InternalGetFieldAsDate( GetFieldDescriptor( sFieldName ), CurrentRecord );
    return dDate;
  }

  public override Int32 GetFieldAsInt( String sFieldName )
  {
    Int32 iInt = InternalGetFieldAsInt( GetFieldDescriptor( sFieldName ), CurrentRecord );
    return iInt;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref bool bValue )
  {
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), CurrentRecord, ref bValue );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref int iValue )
  {
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), CurrentRecord, ref iValue );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref DateTime dValue )
  {
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), CurrentRecord, ref dValue );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, String sValue )
  {
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), CurrentRecord, sValue );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool AddRecord()
  {
    Boolean bSuccess = true;
    // m_pActivity is left as it was; reads and writes go to the fresh template because of
    // CurrentRecord.
    m_pActivityTemplate = new ActivityTemplate();
    m_bAddingRecord = true;
    return bSuccess;
  }

  //
  // SaveRecord()
  //
  // An activity being added is scheduled from the template.
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SaveRecord()
  {
    if ( m_bAddingRecord )
    {
      // The scheduled activity becomes m_pActivity, and the template is dropped so a later
      // CancelRecord has none to discard.
      m_pActivity = m_pActFW.Activities.ScheduleActivity( m_pActivityTemplate );
      m_pActivityTemplate = null;
    }
    Boolean bSuccess = SaveListRecord( m_pActivities, m_pActivity, ref m_iDBPos );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool CancelRecord()
  {
    Boolean bSuccess = true;
    // The template is discarded first, then the current activity goes to the shared cancel helper.
    m_pActivityTemplate = null;
    m_pActivity = (Activity)CancelListRecord( m_pActivities, m_pActivity, m_iDBPos );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool DeleteRecord( String sID, [MarshalAs(UnmanagedType.U1)]bool bDeleteChildren )
  {
    Boolean bSuccess = DeleteListRecord( m_pActivities, sID );
    return bSuccess;
  }

  //
  // CompleteRecord( sID, bCompleteChildren, sCode )
  //
  // Clears the activity and records its history, of the history type that sCode numbers.
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool CompleteRecord( String sID, [MarshalAs(UnmanagedType.U1)]bool bCompleteChildren, string sCode )
  {
    Boolean bSuccess = false;
    Boolean bCleared = true;
    Int32 iCode = 0;
    // A code that does not parse leaves iCode at 0, which is still passed to GetHistoryType.
    Int32.TryParse( sCode, out iCode );
    HistoryType pHistoryType = GetHistoryType( iCode );
    // The && chain stops at the first failure. With no history type nothing is moved or changed,
    // and if the move, the CLEARED write or the save fails, no history is created and false is
    // returned.
    if ( ( pHistoryType != null ) && MoveToRecord( sID ) && SetField( "CLEARED", ref bCleared ) && SaveRecord() )
    {
      History pHistory = (History)m_pActFW.Histories.CreateEntity();
      // REGARDING is read from the activity just saved, so the history carries the same subject.
      InternalSetField( m_pActFW.Histories.GetFieldDescriptor( "REGARDING" ), pHistory, GetFieldAsString( "REGARDING" ) );
      InternalSetField( m_pActFW.Histories.GetFieldDescriptor( "HISTORYTYPE" ), pHistory, pHistoryType.ActivityTypeName );
      InternalSetValue( m_pActFW.Histories.GetFieldDescriptor( "HISTORYDATE" ), pHistory, DateTime.Now );
      // Update is called only after all three history fields have been set.
      pHistory.Update();
      bSuccess = true;
    }
    return bSuccess;
  }
};
