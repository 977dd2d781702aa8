/*
 * Serves contacts as a cursor table: either primary contacts with no parent or, with
 * m_bIsSecondary, the contacts whose Parent is m_pParentContact. The four name fields are not
 * written when set; they wait in m_ps* fields, with "-" meaning not given. SaveRecord writes them,
 * builds FULLNAME from the parts when no full name was given, links a new secondary contact to its
 * parent and then saves. EditRecord is called before a new contact is created and after each save
 * or cancel.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.Phones;

//
// SellazaAct7ContactTable: the contacts, or with m_bIsSecondary the secondary contacts
// of the contact given by SetParentContact.
//
internal partial class SellazaAct7ContactTable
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
    // Example: with m_bIsSecondary off, only contacts with a null Parent are kept. With it on,
    // only those whose non-null Parent is m_pParentContact are kept, so a null m_pParentContact
    // keeps none.
    Boolean bSuccess = Reload( m_pContacts, pItem => m_bIsSecondary ? ( ( pItem.Parent != null ) && ( pItem.Parent == m_pParentContact ) ) : ( pItem.Parent == null ) );
    return bSuccess;
  }

  //
  // GetFieldList( bIncludePhones )
  //
  public ArrayList GetFieldList( Boolean bIncludePhones )
  {
    // With bIncludePhones false, every PhoneNumberFieldDescriptor is left out of the list.
    ArrayList aFieldList = CreateFieldList( Array.FindAll( m_pContacts.GetFieldDescriptors(), pField => bIncludePhones || !( pField is PhoneNumberFieldDescriptor ) ) );
    return aFieldList;
  }

  protected override DBFieldDescriptor GetFieldDescriptor( String sFieldName )
  {
    DBFieldDescriptor pFieldDesc = m_pContacts.GetFieldDescriptor( sFieldName );
    return pFieldDesc;
  }

  public override Int32 GetCount()
  {
    Int32 iCount = m_pContacts.Count;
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
    m_pContact = (Contact)MoveTo( m_pContacts, iPos, ref m_iDBPos );
    Boolean bSuccess = ( m_pContact != null );
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool MoveToRecord( String sId )
  {
    Boolean bSuccess = MoveToPos( m_pContacts.IndexOf( sId ) );
    return bSuccess;
  }

  public override String GetFieldAsString( String sFieldName )
  {
    String sValue = InternalGetFieldAsString( GetFieldDescriptor( sFieldName ), m_pContact );
    return sValue;
  }

  public override DateTime GetFieldAsDate( String sFieldName )
  {
    DateTime dDate = InternalGetFieldAsDate( GetFieldDescriptor( sFieldName ), m_pContact );
    return dDate;
  }

  public override Int32 GetFieldAsInt( String sFieldName )
  {
    Int32 iInt = InternalGetFieldAsInt( GetFieldDescriptor( sFieldName ), m_pContact );
    return iInt;
  }

  public override double GetFieldAsDouble( String sFieldName )
  {
    Double dDouble = InternalGetFieldAsDouble( GetFieldDescriptor( sFieldName ), m_pContact );
    return dDouble;
  }

  public override Byte[] GetFieldAsBinary( String sName )
  {
    Byte[] cbVal = InternalGetFieldAsBinary( GetFieldDescriptor( sName ), m_pContact );
    return cbVal;
  }

  //
  // SetField( sFieldName, sValue )
  //
  // The name parts are kept ("-" means not given) and make the contact's name on save.
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SetField( String sFieldName, String sValue )
  {
    Boolean bSuccess = true;
    switch ( sFieldName )
    {
      // Name parts are only remembered here and reach the contact in SaveRecord; any other field
      // goes straight to m_pContact.
      case "FULLNAME":   m_psFullName = sValue; break;
      case "FIRSTNAME":  m_psFirstName = sValue; break;
      case "MIDDLENAME": m_psMiddleName = sValue; break;
      case "LASTNAME":   m_psLastName = sValue; break;
      default:
        bSuccess = InternalSetField( GetFieldDescriptor( sFieldName ), m_pContact, sValue );
        break;
    }
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool AddRecord()
  {
    Boolean bSuccess = EditRecord();
    m_pContact = (Contact)m_pContacts.CreateRecord();
    m_bAddingRecord = true;
    return bSuccess;
  }

  //
  // SaveRecord()
  //
  // The name parts given are set; without a full name they make it from the contact's parts.
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public override bool SaveRecord()
  {
    String[] saNames = { "FIRSTNAME", "MIDDLENAME", "LASTNAME", "FULLNAME" };
    String[] saParts = { m_psFirstName, m_psMiddleName, m_psLastName, m_psFullName };
    for ( Int32 i = 0; i < saNames.Length; i++ )
    {
      // Only "-" skips a part; an empty string is written and clears that name part.
      if ( saParts[i] != "-" )
      {
        InternalSetField( GetFieldDescriptor( saNames[i] ), m_pContact, saParts[i] );
      }
    }
    // m_psFullName is "-" here, so Array.Exists really asks whether the first, middle or last name
    // was given. Example: first "Ann", last "Lee" and middle "-", with the contact's middle name
    // empty, gives FULLNAME "Ann Lee".
    if ( ( m_psFullName == "-" ) && Array.Exists( saParts, s => s != "-" ) )
    {
      // The parts are read back from the contact, so parts not given this time keep their stored
      // values in the new full name.
      saParts = new String[] { GetFieldAsString( "FIRSTNAME" ), GetFieldAsString( "MIDDLENAME" ), GetFieldAsString( "LASTNAME" ) };
      InternalSetField( GetFieldDescriptor( "FULLNAME" ), m_pContact, String.Join( " ", Array.FindAll( saParts, s => s != "" ) ) );
    }
    if ( m_bIsSecondary && m_bAddingRecord && ( m_pContact != null ) )
    {
      // The parent is set only for a new secondary contact and before the save, so the contact
      // matches the secondary filter of RefreshTable.
      m_pContact.Parent = m_pParentContact;
    }
    Boolean bSuccess = SaveListRecord( m_pContacts, m_pContact, ref m_iDBPos );
    EditRecord();
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool CancelRecord()
  {
    m_pContact = (Contact)CancelListRecord( m_pContacts, m_pContact, m_iDBPos );
    Boolean bSuccess = EditRecord();
    return bSuccess;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool DeleteRecord( String sID, [MarshalAs(UnmanagedType.U1)]bool bDeleteChildren )
  {
    Boolean bSuccess = DeleteListRecord( m_pContacts, sID );
    return bSuccess;
  }
};
