/*
 * Defines an abstract table layer over the ACT! framework in which each concrete table keeps a
 * current position (m_iDBPos) and a current entity (contact, activity, note, history or group),
 * and resolves field names to framework field descriptors to read and write that entity. Typed
 * SetField overloads on the subclasses pass the descriptor and the current entity to the shared
 * InternalSetField helpers. These helpers give picture and currency fields special handling and
 * turn exceptions into logged false results. Group iteration state is shared through m_gGroupsList
 * and m_iOnGroup, so SetGroups must run before MoveToGroup. SellazaAct7FW builds one ActFramework
 * and hands it to every table it creates. Boolean results are marshaled as one-byte values for
 * unmanaged callers.
 */
using System;
using System.Collections;
using Act.Framework;
using System.Runtime.InteropServices;
using Act.Framework.Groups;
using Act.Framework.Contacts;
using Act.Framework.Notes;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using Act.Framework.Histories;
using Act.Framework.Phones;
using Act.Framework.MutableEntities;
using Act.Framework.Database;
using ObveLia;

// Base class for manipulating ACT database.
//
// Each table in the ACT database, for example Contacts, DateBook, ToDo,
// Histories, etc. is represented by a SellazaAct7Table.
//
// A concrete SellazaAct7Table must be provided for each type of table.
// Each concrete SellazaAct7Table will provide access to the underlying ACT
// API.
//
internal abstract partial class SellazaAct7Table
{
    //
    // ACT! field data types that need special handling.
    //
    private const FieldDataType PictureFieldType   = FieldDataType.Picture;
    /// <summary>
    /// Currency and Decimal fields both count as currency, so a double written to either one is
    /// converted to decimal before it is stored.
    /// </summary>
    private const FieldDataType CurrencyFieldType1 = FieldDataType.Currency;
    private const FieldDataType CurrencyFieldType2 = FieldDataType.Decimal;

    //
    // Public Methods
    //
    // These methods are accessed by consumers of the SellazaAct7Table.
    //

    //
    // Open()
    //
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool Open();

    //
    // Sort( sTypes, sField, bAscending )
    //
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool Sort( String sTypes, String sField, [MarshalAs(UnmanagedType.U1)]bool bAscending );
    /// <summary>
    /// The contact and group tables make their three-argument Sort call this overload and drop the
    /// sTypes argument.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool Sort( String sField, [MarshalAs(UnmanagedType.U1)]bool bAscending );


    //
    // GetFieldList()
    //
    public abstract ArrayList GetFieldList();

    //
    // GetCount()
    //
    public abstract int GetCount();

    //
    // GetPos()
    //
    // Get the current position into the recordset.
    public abstract int GetPos();

    //
    // MoveFirst()
    //
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool MoveFirst();

    //
    // MoveNext()
    //
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool MoveNext();
        
    //
    // MoveToPos( iPos )
    //
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool MoveToPos( Int32 iPos );
    //
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool MoveToRecord( String sId );
        
    //
    // GetFieldAsString( sFieldName )
    //
    public abstract String GetFieldAsString( String sFieldName );
    public abstract DateTime GetFieldAsDate( String sFieldName );
    public abstract Int32 GetFieldAsInt( String sFieldName );
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool GetFieldAsBool( String sFieldName );
    /// <summary>
    /// Default for tables that do not override it: no field is read and the sentinel -1 is
    /// returned, whatever the field.
    /// </summary>
    public virtual double GetFieldAsDouble( String sFieldName )
    {
        Double dVal = -1;
        return dVal;
    }
    /// <summary>
    /// Default for tables without binary fields: returns null without looking at the name.
    /// </summary>
    public virtual Byte[] GetFieldAsBinary( String sName )
    {
        Byte[] cbVal = null;
            
      return cbVal;
    }


    /// <summary>
    /// Default returns false, meaning the table writes no binary values; the contact table
    /// overrides it to store pictures.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SetField( String sFieldName, Byte[] cbValue )
    {
        Boolean bSuccess = false;
        return bSuccess;
    }
    /// <summary>
    /// Default returns false; tables that support numeric fields override it and forward to
    /// InternalSetField, which handles currency conversion.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SetField( String sFieldName, ref double dValue )
    {
        Boolean bSuccess = false;

        return bSuccess;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool SetField( String sFieldName, ref bool bValue );
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool SetField( String sFieldName, ref int iValue );
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool SetField( String sFieldName, ref System.DateTime dValue );
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool SetField( String sFieldName, String sValue );

    //
    // AddRecord()
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool AddRecord();

    //
    // EditRecord()
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool EditRecord();

    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool SaveRecord();

    //
    // CancelRecord()
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool CancelRecord();

    /// <summary>
    /// Default does nothing and reports success, ignoring the ID, the children flag and the code.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool CompleteRecord( String sID, [MarshalAs(UnmanagedType.U1)]bool bCompleteChildren, string sCode )
    {
        Boolean bSuccess = true;
        return bSuccess;
    }

    // DeleteRecord()
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool DeleteRecord( String sID, [MarshalAs(UnmanagedType.U1)]bool bDeleteChildren );


    // RefreshTable()
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool RefreshTable();

  //
  // SetGroups()
  //
  // Must be called before calling MoveToGroup (see below).
  //
  public virtual void SetGroups( ArrayList gGroups )
  {
    // Resetting the index to 0 makes iteration start at the first group of the new list; the list
    // is kept by reference, so later changes the caller makes to it are seen here.
    m_iOnGroup = 0;
    m_gGroupsList = gGroups;
  }
    
  //
  // SetDefaultGroup()
  //
  public virtual void SetDefaultGroup( Act.Framework.Groups.Group gDefaultGroup )
  {
    // Only stores the reference; nothing in this class reads it.
    m_gDefaultGroup = gDefaultGroup;
  }

    //
    // MoveToGroup()
    //
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool MoveToGroup( Int32 iGroup )
    {
      Boolean bSuccess = false;

      // An index at or past Count, or a missing list, resets the position to 0 and returns false.
      // With three groups, MoveToGroup(2) returns true, while MoveToGroup(3) returns false and
      // leaves the index at 0.
      if ( ( m_gGroupsList == null ) ||
           ( ( iGroup >= m_gGroupsList.Count ) ) )
      {
        m_iOnGroup = 0;
        bSuccess = false;
      }
      else
      {
        m_iOnGroup = iGroup;
        bSuccess = true;
      }
      return bSuccess;
    }

  

    //
    // This function fixes the name of the field type.
    //
    // In Access databases if we ask for the type of a text field
    // it will be called "Text", whereas in SQL databases it is
    // "varchar."
    //
    // This function can be called to fix any return types that are the same
    // across all ACT! databases (e.g. "varchar" returned by SQL DBs can be
    // changed to "Text" which is how ACT! refers to a text field).
    //
    public virtual String FixFieldType( String sFieldName, String sFieldType )
    {
        return sFieldType;
    }
            

    // FixDisplayName
    public virtual String FixDisplayName( String sDisplayName )
    {
        return sDisplayName;
    }

    // FixMemory()
    public virtual void FixMemory()
    {
        // Collect queues unreachable objects that have finalizers, and WaitForPendingFinalizers
        // blocks until those finalizers have run, so their resources are released before the
        // method returns.
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }

    // GetGroupCount
    public virtual Int32 GetGroupCount()
    {
        // -1 means no group list was ever set (or it was set to null), which keeps that case apart
        // from an empty list, which returns 0.
        Int32 iGroupCount = -1;
        
        if ( m_gGroupsList != null )
        {
          iGroupCount = m_gGroupsList.Count;
        }
        return iGroupCount;
    }

    // GetCurrentGroupIndex
    public virtual Int32 GetCurrentGroupIndex()
    {
       // 0 is returned both for the first group and after a failed MoveToGroup, because a failed
       // move resets the index.
       return m_iOnGroup;
    }
    
    //
    // Subclasses can use this function to check that the value of the field is
    // being used as intended.
    //
    // For example, the subclass may want to verify that it is being asked for
    // a binary value. If it is, they may pass the field descriptor and this
    // function will return the binary value, or at least her it does for image
    // fields.
    //
    protected virtual Byte[] InternalGetFieldAsBinary( DBFieldDescriptor pFieldDesc, Object pItem )
    {
      // Only Picture fields produce bytes. A null descriptor, a null item, a null value or any
      // other field type yields null, and an exception is logged and also yields null.
      Object pValue = null;
      MemoryStream stream = null;
      Byte[] cbMemory = null;
      System.Exception e = null;
      Bitmap image = null;

      try
      {
        if ( pFieldDesc != null )
        {
          if ( pItem != null )
          {
            // The value is read before the type check, so a failing descriptor read is caught and
            // logged even for non-picture fields.
            pValue = pFieldDesc.GetValue( pItem );
            switch( pFieldDesc.ACTFieldType )
            {
              case PictureFieldType:
                if ( pValue != null )
                {
                  stream = new MemoryStream( );
                  image = (Bitmap)pValue;
                  // The bitmap is re-encoded as JPEG whatever format it was stored in, so the
                  // bytes returned are a lossy JPEG copy and not the stored original.
                  image.Save(stream, ImageFormat.Jpeg);
                  cbMemory = stream.ToArray( );
                }
                break;
              default:
                break;
            }
          }
        }
      }
      catch( System.Exception ex )
      {
        e = ex;
      }

     // Logging happens after the try block and uses the column name of the descriptor passed in.
     if ( e != null )
      {         
          Module1.SellazaErrorLogWrite( "InternalGetFieldAsDouble(" + pFieldDesc.ColumnName + ")", null );
          Module1.SellazaErrorLogWrite( e.ToString( ), e );
      }                    
      
      return cbMemory;
    }

    //
    // This function verifies that the type of value to be set is what was expected
    // by the caller.
    //
    [return: MarshalAs(UnmanagedType.U1)]
    protected virtual Boolean InternalSetField( DBFieldDescriptor pFieldDesc, Object pItem, Byte[] cbValue )
    {
      // Returns false only when the descriptor is null or an exception is thrown. For non-picture
      // field types nothing is written, and the result is still true.
      MemoryStream stream = null;
      Boolean bSetOk = false;
      Bitmap image = null;

      try
      {
        if ( pFieldDesc != null )
        {
          switch ( pFieldDesc.ACTFieldType )
          {
            case PictureFieldType:
              // A null byte array makes the MemoryStream constructor throw, and bytes that are not
              // a readable image make the Bitmap constructor throw; both cases are logged and
              // return false.
              stream = new MemoryStream(cbValue);
              image = new Bitmap(stream);
              pFieldDesc.SetValue( pItem, image );
              break;
            default:
              break;
          }

          // This is set only after the switch, so true means no step above threw.
          bSetOk = true;
        }
      }
      catch( System.Exception ex )
      {
        Module1.SellazaErrorLogWrite( ex.ToString( ), ex );
      }

      return bSetOk;
    }

    //
    // This function verifies that the type of value to be set is what was expected
    // by the caller.
    //
    [return: MarshalAs(UnmanagedType.U1)]
    protected virtual Boolean InternalSetField( DBFieldDescriptor pFieldDesc, Object pItem, ref double dValue )
    {
      // Unlike the binary overload, every field type gets a write here: currency types receive a
      // decimal and all others receive the boxed double.
      Boolean bSetOk = false;

      try
      {
        if ( pFieldDesc != null )
        {
          switch ( pFieldDesc.ACTFieldType )
          {
            case CurrencyFieldType1:
            case CurrencyFieldType2:
              // The double-to-decimal cast turns 19.99 into 19.99m. NaN, infinity or a magnitude
              // beyond decimal's range throws OverflowException, which is logged and returns
              // false.
              pFieldDesc.SetValue( pItem, (decimal)dValue );
              break;
            default:
              pFieldDesc.SetValue( pItem, dValue );
              break;
          }

          bSetOk = true;
        }
      }
      catch( System.Exception ex )
      {
        Module1.SellazaErrorLogWrite( ex.ToString( ), ex );
      }

      return bSetOk;
    }

    protected void SetPhoneField( PhoneNumberFieldDescriptor field, String sData, MutableEntity pEntity )
    {
      // The phone manager parses the text with the entity as context, and the parsed PhoneNumber
      // replaces the field's value. Nothing is caught here, so parse or write failures reach the
      // caller.
      PhoneNumber pPhone = m_pActFW.PhoneManager.GetPhoneNumberFromString( sData, pEntity );

      field.SetValue( pEntity, pPhone );

    }

    protected String GetPhoneFieldAsString( String sFieldName, MutableEntity pEntity )
    {
      PhoneNumber pPhone = null;
      String sData = null;
      PhoneNumberFieldDescriptor field = null;

      // The descriptor is looked up by name through the phone manager, not through the table's own
      // descriptor lookup.
      field = m_pActFW.PhoneManager.GetPhoneNumberFieldDescriptor( sFieldName );
      // An empty string is returned when the field name is unknown or the entity holds no phone
      // number.
      sData = "";
      if ( field != null )
      {
        pPhone = (PhoneNumber)field.GetValue( pEntity );
        if ( pPhone != null )
        {
          // If CountryCode is 1 and FormattedNumber is "222-3333", the result is "+1 222-3333".
          sData = "+" + pPhone.CountryCode + " " + pPhone.FormattedNumber;
        }
      }

      return sData;
    }

    protected String CreateFieldInfo( String sDisplayName, String sFieldName, String sFieldType, String sTableName, String sFlags )
    {
      // Joins five values with a newline after each one, including the last.
      // ("Name","NAME","Text","Contacts","") gives "Name\nNAME\nText\nContacts\n\n"; a value
      // containing a newline would shift the later fields when the string is split.
      String sFieldInfo = sDisplayName + "\n" +
                   sFieldName + "\n" +
                   sFieldType + "\n" +
                   sTableName + "\n" +
                   sFlags + "\n";

      return sFieldInfo;
    }

    //
    // Protected Features
    //
    protected ActFramework           m_pActFW;
    /// <summary>
    /// Current record position, returned as it is by every GetPos shown here.
    /// </summary>
    protected Int32                  m_iDBPos;
    /// <summary>
    /// In the activity table this chooses whether SetField writes to the template of a new record
    /// or to the existing activity.
    /// </summary>
    protected Boolean                m_bAddingRecord;
    protected String                 m_sSortField;
    protected Boolean                m_bSortAscending;
    protected String                 m_sSortTypes;
    /// <summary>
    /// Set by SetGroups and checked by MoveToGroup and GetGroupCount; m_iOnGroup indexes into it.
    /// </summary>
    protected ArrayList              m_gGroupsList;               // List of all groups into which we are to break this report.
    protected Group                  m_gDefaultGroup;
    protected Int32                  m_iOnGroup;
    protected Boolean                m_bSortFieldList;
};

//
// CLASS  NAME: SellazaAct7ContactTable
// DESCRIPTION: Contact table
//
internal partial class SellazaAct7ContactTable : SellazaAct7Table
{
  //
  // Construction
  //
  public SellazaAct7ContactTable( ActFramework pActFW ) : base( pActFW )
  {
    // Each table is given its own ListManager built on the shared framework, with the code 'C'
    // here; the four name caches start as the "-" placeholder.
    m_pContact = null;
    m_pContacts = new SellazaAct7Lists.ListManager( pActFW, 'C' );
    m_psFullName = "-";
    m_psFirstName = "-";
    m_psMiddleName = "-";
    m_psLastName = "-";
    m_bIsSecondary = false;
    m_pParentContact = null;
    m_bCheckSecondaryEditDate = false;
  }

  /// <summary>
  /// This constructor leaves the list manager and current contact null and does not set the name
  /// caches, so they stay null instead of "-".
  /// </summary>
  public  SellazaAct7ContactTable( )
  {
    m_pContacts = null;
    m_pContact = null;
  }
  

  //
  // Public Methods
  //

  //
  // Sort( sTypes, sField, bAscending )
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool Sort( String sTypes, String sField, [MarshalAs(UnmanagedType.U1)]bool bAscending )
  {
    // The record-type filter sTypes is ignored and sorting goes only by field and direction.
    Boolean bSuccess = Sort( sField, bAscending );
    return bSuccess;
  }


  public override ArrayList GetFieldList()
  {
    // Forwards to the boolean overload with true.
    ArrayList aFieldList = GetFieldList( true );
    return aFieldList;
  }

  //
  // GetPos()
  //
  // Get the current position into the recordset.
  public override Int32 GetPos()
  {
    Int32 iPos = m_iDBPos;
    return iPos;
  }

  //
  // GetFieldAsBool( sFieldName )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool GetFieldAsBool( String sFieldName )
  {
    // The descriptor is resolved by name, and the value is read from whichever contact is current
    // at the time of the call.
    Boolean bSuccess = InternalGetFieldAsBool( GetFieldDescriptor( sFieldName ), m_pContact );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, Byte[] cbValue )
  {
    // Writes go to m_pContact, the contact last positioned on; the picture handling and the
    // null-descriptor false result come from InternalSetField.
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), m_pContact, cbValue );

    return bSuccess;
  }

  //
  // SetField( sFieldName, ref dValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref double dValue )
  {
    // Currency and Decimal fields are stored as decimal; all other types are stored as the double
    // itself.
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), m_pContact, ref dValue );
    return bSuccess;
  }

  //
  // SetField( sFieldName, bValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref bool bValue )
  {
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), m_pContact, ref bValue );
    return bSuccess;
  }
    
  //
  // SetField( sFieldName, iValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref int iValue )
  {
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), m_pContact, ref iValue );
    return bSuccess;
  }
    
  //
  // SetField( sFieldName, dValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref System.DateTime dValue )
  {
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), m_pContact, ref dValue );
    return bSuccess;
  }

 
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool EditRecord()
  {
    Boolean bSuccess = false;
    // Editing only resets the four name caches to the same "-" placeholder the constructor uses,
    // and it always reports success.
    m_psFullName = "-";
    m_psFirstName = "-";
    m_psMiddleName = "-";
    m_psLastName = "-";
    bSuccess = true;

    return bSuccess;
  }

  //
  // Get the current Contact.
  //
  public Contact GetContact()
  {
    // Null until a record is positioned on, and always null for an instance built with the
    // parameterless constructor.
    Contact pContact = m_pContact;

    return pContact;
  }

  //
  // Ugly, but these secondaries don't know who owns them.
  //
  public void SetParentContact( Contact pContact )
  {
    // Only stores the reference; secondary contact tables (m_bIsSecondary) need the parent
    // supplied this way because the secondary record does not carry it.
    m_pParentContact = pContact;
  }

  //
  // Protected Features
  //
  public    Boolean                  m_bIsSecondary;
  protected SellazaAct7Lists.ListManager m_pContacts;
  protected Contact                  m_pContact;
  protected String                   m_psFullName;
  protected String                   m_psFirstName;
  protected String                   m_psMiddleName;
  protected String                   m_psLastName;
  protected Contact                  m_pParentContact;
  protected Boolean                  m_bCheckSecondaryEditDate;
};

internal partial class SellazaAct7ActivityTable : SellazaAct7Table
{
  //
  // Public Methods
  //
  public override int GetPos()
  {
    int iPos;
    // Logs the position it returns, so every call leaves a trace in the log.
    Module1.SellazaLogWrite("SellazaAct7ActivityTable::GetPos() returning" + m_iDBPos);
    iPos = m_iDBPos;
    return iPos;
  }

  //
  // SetField( sFieldName, ref dValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref double dValue )
  {
    Boolean bSuccess = false;
    
    // A null field name returns false without any descriptor lookup.
    if ( sFieldName != null )
    {
      // While a record is being added, values go to the activity template; otherwise they go to
      // the current activity.
      if ( m_bAddingRecord )
      {
        bSuccess = InternalSetField( m_pActFW.Activities.GetFieldDescriptor( sFieldName ), m_pActivityTemplate, ref dValue );
      }
      else
      {
        bSuccess = InternalSetField( m_pActFW.Activities.GetFieldDescriptor( sFieldName ), m_pActivity, ref dValue );
      }
    }

    return bSuccess;
  }

  //
  // EditRecord()
  [return: MarshalAs(UnmanagedType.U1)]
  public override Boolean EditRecord()
  {
    // No edit state is prepared; success is always reported.
    bool bSuccess = true;
    
    return bSuccess;
  }

  //
  // Protected Functions
  //
  protected HistoryType GetHistoryType(int eHistoryType)
  {
    HistoryType pHistoryType = null;
    HistoryType[] pHistoryTypes = null;
    int iHistoryType;
    int iHistoryTypes;

    Module1.SellazaLogWrite("GetHistoryType(" + eHistoryType + ")");

    // Linear search for the first history type whose HistoryTypeId equals the argument; null when
    // the framework returns no array or nothing matches.
    pHistoryTypes = m_pActFW.Histories.GetHistoryTypes();

    if (pHistoryTypes != null)
    {
      iHistoryTypes = pHistoryTypes.Length;
      for (iHistoryType = 0; iHistoryType < iHistoryTypes; iHistoryType++)
      {
        // If the types have IDs 5, 7 and 9, an argument of 7 returns the second entry and stops
        // the loop there.
        if (pHistoryTypes[iHistoryType].HistoryTypeId == eHistoryType)
        {
        pHistoryType = pHistoryTypes[iHistoryType];
        break;
        }
      }
    }  
    
    // The result is logged either way, so a failed lookup shows up as "Returning NULL".
    if (pHistoryType != null)
    {
      Module1.SellazaLogWrite("Returning " + pHistoryType.ActivityTypeName);
    }
    else
    {
      Module1.SellazaLogWrite("Returning NULL");
    }

    return pHistoryType;
  }
  //
  // Protected Features
  //
  protected Act.Framework.Activities.Activity         m_pActivity;
  /// <summary>
  /// Target of SetField while m_bAddingRecord is true.
  /// </summary>
  protected Act.Framework.Activities.ActivityTemplate m_pActivityTemplate;
  protected SellazaActivityListSplit                      m_pActivityListSplit;
  protected Int32                                     m_iRecurDayType;      
  protected Int32                                     m_iRecurDay;          
  protected Boolean                                   m_bFilterCleared;
  protected String                                    m_psParentId;
  protected DateTime                                  m_dtExceptionStartTime;
  protected String                                    m_psSyncAccessorId;
  protected DateTime                                  m_dtStartFilter;
  protected DateTime                                  m_dtEndFilter;
  protected String                                    m_sLastDatabase;
  protected Int32                                     m_iOnEvent;

  protected SellazaAct7Lists.ListManager                  m_pActivities;
  // For Events/Appointments
  protected SellazaAct7Lists.ListManager                  m_pEvents;
};

//
// CLASS  NAME: SellazaAct7NoteTable
// DESCRIPTION: Note table
//
internal partial class SellazaAct7NoteTable : SellazaAct7Table
{
  //
  // Construction
  //
  public SellazaAct7NoteTable( ActFramework pActFW ) : base( pActFW )
  {
    m_pCurrentNote = null;
    // Memos are kept separate by default, and the list manager code for notes is 'N'.
    m_bSeparateMemos = true;
    m_pNotes = new SellazaAct7Lists.ListManager( pActFW, 'N' );
    m_bIsMemo = false;
  }

  public  SellazaAct7NoteTable( )
  {
    // No list manager is created here, unlike the framework constructor.
    m_pNotes = null;
    m_pCurrentNote = null;
    m_bSeparateMemos = true;
  }

  //
  // Public Methods
  //

  //
  // Open()
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool Open()
  {
    // Reports success without loading anything.
    Boolean bSuccess = true;

    return bSuccess;
  }

  //
  // GetPos()
  //
  // Get the current position into the recordset.
  public override Int32 GetPos()
  {
    Int32 iPos = m_iDBPos;
    return iPos;
  }


  //
  // SetField( sFieldName, ref dValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref double dValue )
  {
    Boolean bSuccess;
    // The descriptor comes straight from the framework's Notes collection, and the value is
    // written to the current note.
    bSuccess = InternalSetField( m_pActFW.Notes.GetFieldDescriptor( sFieldName ), m_pCurrentNote, ref dValue );

    return bSuccess;
  }

  //
  // SetField( sFieldName, bValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref bool bValue )
  {
    Boolean bSuccess;
    bSuccess = InternalSetField( m_pActFW.Notes.GetFieldDescriptor( sFieldName ), m_pCurrentNote, ref bValue );
    return bSuccess;
  }
    
  //
  // SetField( sFieldName, iValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref int iValue )
  {
    Boolean bSuccess;
    bSuccess = InternalSetField( m_pActFW.Notes.GetFieldDescriptor( sFieldName ), m_pCurrentNote, ref iValue );
    return bSuccess;
  }
    

  //
  // EditRecord()
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool EditRecord()
  {
    // No edit state is prepared; success is always reported.
    Boolean bSuccess = true;

    return bSuccess;
  }

  //
  // Private Variables
  //
  protected SellazaAct7Lists.ListManager m_pNotes;
  protected Note              m_pCurrentNote; 
  protected Boolean           m_bSeparateMemos;

  /// <summary>
  /// Public so SellazaAct7FW can flag the memo table, which shares this class with the ordinary
  /// note table.
  /// </summary>
  public  Boolean             m_bIsMemo;
};

//
// CLASS  NAME: SellazaAct7HistoryTable
// DESCRIPTION: History table
//
internal partial class SellazaAct7HistoryTable : SellazaAct7Table
{
  //
  // Construction
  //
  public SellazaAct7HistoryTable( ActFramework pActFW ) : base( pActFW )
  {
    m_pCurrentHistory = null;
    // The history list manager uses the code 'H'.
    m_pHistories = new SellazaAct7Lists.ListManager( pActFW, 'H' );    
  }

  public  SellazaAct7HistoryTable( )
  {
    m_pHistories = null;
    m_pCurrentHistory = null;
  }

  //
  // Public Methods
  //

  //
  // Open()
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool Open()
  {
    Boolean bSuccess = true;
    
    return bSuccess;
  }

  //
  // Sort( sField, bAscending )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool Sort( String sField, [MarshalAs(UnmanagedType.U1)]bool bAscending )
  {
    // History sorting is not performed; the request always returns false.
    Boolean bSuccess = false;
    return bSuccess;
  }

  //
  // GetCount()
  //
  public override Int32 GetCount()
  {
    // -1 means there is no list manager, as after the parameterless constructor; otherwise the
    // manager's Count is returned.
    Int32 iCount = -1;
    if (m_pHistories != null)
    {
      iCount = m_pHistories.Count;
    }
    return iCount;
  }
  //
  // GetPos()
  //
  // Get the current position into the recordset.
  public override Int32 GetPos()
  {
    Int32 iPos = m_iDBPos;
    return iPos;
  }

  //
  // SetField( sFieldName, ref dValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref double dValue )
  {
    Boolean bSuccess;
    // Each history write is logged with its field name and value before it is delegated.
    Module1.SellazaLogWrite("SellazaAct7HistoryTable::SetField(" + sFieldName + ", " + dValue + ")");
    bSuccess = InternalSetField( m_pActFW.Histories.GetFieldDescriptor( sFieldName ), m_pCurrentHistory, ref dValue );
    return bSuccess;
  }

  //
  // SetField( sFieldName, bValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref bool bValue )
  {
    Boolean bSuccess;
    // The history descriptor is resolved per call through m_pActFW.Histories, and the value goes
    // to the current history record.
    Module1.SellazaLogWrite("SellazaAct7HistoryTable::SetField(" + sFieldName + ", " + bValue + ")");
    bSuccess = InternalSetField( m_pActFW.Histories.GetFieldDescriptor( sFieldName ), m_pCurrentHistory, ref bValue );

    return bSuccess;
  }
    
  //
  // SetField( sFieldName, iValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref int iValue )
  {
    Boolean bSuccess;
    Module1.SellazaLogWrite("SellazaAct7HistoryTable::SetField(" + sFieldName + ", " + iValue + ")");
    bSuccess = InternalSetField( m_pActFW.Histories.GetFieldDescriptor( sFieldName ), m_pCurrentHistory, ref iValue );
    return bSuccess;
  }
    
  //
  // SetField( sFieldName, dValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref System.DateTime dValue )
  {
    Boolean bSuccess;
    Module1.SellazaLogWrite("SellazaAct7HistoryTable::SetField(" + sFieldName + ", " + dValue + ")");
    bSuccess = InternalSetField( m_pActFW.Histories.GetFieldDescriptor( sFieldName ), m_pCurrentHistory, ref dValue );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetFlag( String sFlag, [MarshalAs(UnmanagedType.U1)]bool bValue )
  {
    // Adds nothing of its own and returns whatever the base implementation returns.
    Boolean bSuccess = base.SetFlag( sFlag, bValue );

    return bSuccess;
  }

  //
  // Private Variables
  //
  protected SellazaAct7Lists.ListManager m_pHistories;
  protected History           m_pCurrentHistory; 
};

//
// CLASS  NAME: SellazaAct7FW
// DESCRIPTION: Front End for ACT! 7 SDK
//
internal class SellazaAct7FW
{
  //
  // Construction
  //
  public SellazaAct7FW()
  {
    // A single framework instance is shared by every table, so all of them work against the same
    // framework session.
    m_pActFW = new ActFramework();

    m_pContactTable        = new SellazaAct7ContactTable( m_pActFW );
    m_pDateBookTable       = new SellazaAct7ActivityTable( m_pActFW );
    m_pToDoTable           = new SellazaAct7ActivityTable( m_pActFW );
    m_pNoteTable           = new SellazaAct7NoteTable( m_pActFW );
    m_pHistoryTable        = new SellazaAct7HistoryTable( m_pActFW );
    // The secondary contact table and the memo table reuse the contact and note classes and are
    // told apart only by the public flags set below.
    m_pSecondaryContactTable = new SellazaAct7ContactTable( m_pActFW );
    m_pMemoTable           = new SellazaAct7NoteTable( m_pActFW );
    m_pOpportunityTable    = new SellazaAct7OpportunityTable( m_pActFW );
    m_pCompanyTable        = new SellazaAct7CompanyTable( m_pActFW );
    m_pGroupTable          = new SellazaAct7GroupTable( m_pActFW );
    m_iExceptionType       = 0;
    m_psLastError          = "";
    m_gGroups              = null;
    ((SellazaAct7ContactTable)this.m_pSecondaryContactTable).m_bIsSecondary = true;
    ((SellazaAct7NoteTable)this.m_pMemoTable).m_bIsMemo = true;
    // With no locale attempt list yet, the attempt index starts at -1.
    m_psLocaleAttempts     = null;
    m_iOnLocaleAttempt     = -1;
    m_iCounter = 0;
  }

  //
  // Public Methods
  //
  public void FixMemory()
  {
      GC.Collect();
      GC.WaitForPendingFinalizers();
  }
  
  //
  // Private Variables
  //
  protected ActFramework              m_pActFW;
  protected SellazaAct7Table              m_pContactTable;
  protected SellazaAct7Table              m_pDateBookTable;
  protected SellazaAct7Table              m_pToDoTable;
  protected SellazaAct7Table              m_pNoteTable;
  protected SellazaAct7Table              m_pHistoryTable;
  protected SellazaAct7Table              m_pSecondaryContactTable;
  protected SellazaAct7Table              m_pMemoTable;
  protected SellazaAct7Table              m_pOpportunityTable;
  protected SellazaAct7Table              m_pCompanyTable;
  protected SellazaAct7Table              m_pGroupTable;
  protected ArrayList                 m_gGroups;
  protected Int32                     m_iExceptionType;
  protected String                    m_psLastError;
  protected ArrayList                 m_psLocaleAttempts;
  protected Int32                     m_iOnLocaleAttempt;
  protected Int32                     m_iCounter;
};

// CLASS  NAME: SellazaAct7GroupTable
// DESCRIPTION: Group table
//
internal partial class SellazaAct7GroupTable : SellazaAct7Table
{
  //
  // Construction
  //
  public SellazaAct7GroupTable( ActFramework pActFW ) : base( pActFW )
  {
    m_pGroup = null;
    // The group list manager uses the code 'G'.
    m_pGroups = new SellazaAct7Lists.ListManager( pActFW, 'G' );
  }

  public  SellazaAct7GroupTable( )
  {
    m_pGroups = null;
    m_pGroup = null;
  }



  //
  // Public Methods
  //

  //
  // Sort( sTypes, sField, bAscending )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool Sort( String sTypes, String sField, [MarshalAs(UnmanagedType.U1)]bool bAscending )
  {
    // sTypes is ignored, as in the contact table; sorting goes by field and direction only.
    Boolean bSuccess = Sort( sField, bAscending );
    return bSuccess;
  }

  //
  // GetPos()
  //
  // Get the current position into the recordset.
  public override Int32 GetPos()
  {
    Int32 iPos = m_iDBPos;
    return iPos;
  }

  //
  // GetFieldAsDate( sFieldName )
  //
  public override System.DateTime GetFieldAsDate( String sFieldName )
  {
    // Every getter here reads from m_pGroup, the group currently positioned on, using a descriptor
    // looked up by name.
    System.DateTime dDate = InternalGetFieldAsDate( GetFieldDescriptor( sFieldName ), m_pGroup );
    return dDate;
  }
  public override Int32 GetFieldAsInt( String sFieldName )
  {
    Int32 iInt = InternalGetFieldAsInt( GetFieldDescriptor( sFieldName ), m_pGroup );
    return iInt;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool GetFieldAsBool( String sFieldName )
  {
    Boolean bSuccess = InternalGetFieldAsBool( GetFieldDescriptor( sFieldName ), m_pGroup );
    return bSuccess;
  }

  public override double GetFieldAsDouble( String sFieldName )
  {
    // Overrides the base sentinel of -1 with a real read from the current group.
    Double dDouble = InternalGetFieldAsDouble( GetFieldDescriptor( sFieldName ), m_pGroup );
    return dDouble;
  }

  //
  // SetField( sFieldName, ref dValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref double dValue )
  {
    // Goes through the shared helper, so currency and decimal group fields receive a decimal
    // value.
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), m_pGroup, ref dValue );
    return bSuccess;
  }

  //
  // SetField( sFieldName, bValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref bool bValue )
  {
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), m_pGroup, ref bValue );
    return bSuccess;
  }
    
  //
  // SetField( sFieldName, iValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref int iValue )
  {
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), m_pGroup, ref iValue );
    return bSuccess;
  }
    
  //
  // SetField( sFieldName, dValue )
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, ref DateTime dValue )
  {
    Boolean bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), m_pGroup, ref dValue );
    return bSuccess;
  }

  //
  // EditRecord()
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool EditRecord()
  {
    // No edit state is prepared; success is always reported.
    Boolean bSuccess = true;

    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetFlag( string sFlag, [MarshalAs(UnmanagedType.U1)]bool bValue )
  {
    // Adds nothing of its own and returns whatever the base implementation returns.
    Boolean bSuccess = base.SetFlag( sFlag, bValue );

    return bSuccess;
  }

  //
  // Protected Features
  //
  protected SellazaAct7Lists.ListManager m_pGroups;
  protected Group               m_pGroup;
}
