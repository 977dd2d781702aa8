using System;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;
using Act.Framework;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Framework.Phones;
using ObveLia;
using SellazaAct7Lists;

//
// SellazaAct7Table: construction, field access and the record handling that the tables share.
//
internal abstract partial class SellazaAct7Table
{
  //
  // Construction
  //
  protected SellazaAct7Table( ActFramework pActFW )
  {
    m_pActFW = pActFW;
    m_iDBPos = 0;
    m_bAddingRecord = false;
    m_bSortAscending = true;
    m_bSortFieldList = false;
  }

  protected SellazaAct7Table( )
  {
    m_pActFW = null;
    m_bSortAscending = true;
  }

  //
  // SetFlag( sFlag, bValue )
  //
  // "SortFieldList": GetFieldList returns the fields sorted by display name.
  //
  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool SetFlag( String sFlag, [MarshalAs(UnmanagedType.U1)]bool bValue )
  {
    Boolean bSuccess = false;
    if ( sFlag == "SortFieldList" )
    {
      m_bSortFieldList = bValue;
      bSuccess = true;
    }
    return bSuccess;
  }

  //
  // GetFieldDescriptor( sFieldName )
  //
  // The field of this table's records, by column or display name; the tables that
  // call it give the field of their own list.
  //
  protected virtual DBFieldDescriptor GetFieldDescriptor( String sFieldName )
  {
    DBFieldDescriptor pFieldDesc = null;
    return pFieldDesc;
  }

  //
  // CreateFieldList( pFields )
  //
  // The CreateFieldInfo strings of the fields, sorted when the SortFieldList flag is set.
  //
  protected ArrayList CreateFieldList( DBFieldDescriptor[] pFields )
  {
    ArrayList aFieldList = new ArrayList();
    foreach ( DBFieldDescriptor pField in pFields )
    {
      aFieldList.Add( CreateFieldInfo( FixDisplayName( pField.DisplayName ), pField.ColumnName,
                                       FixFieldType( pField.ColumnName, pField.ACTFieldType.ToString() ), pField.TableName, "" ) );
    }
    if ( m_bSortFieldList )
    {
      aFieldList.Sort();
    }
    return aFieldList;
  }

  //
  // SortBy( sField, bAscending )
  //
  // Keeps the sort order and reads the table again in it.
  //
  protected Boolean SortBy( String sField, Boolean bAscending )
  {
    m_sSortField = sField;
    m_bSortAscending = bAscending;
    Boolean bSuccess = RefreshTable();
    return bSuccess;
  }

  //
  // Reload( pList, pWhere )
  //
  // Reads the records that pWhere takes again, in the sort order last asked for.
  //
  protected Boolean Reload( ListManager pList, Predicate<MutableEntity> pWhere )
  {
    Boolean bSuccess = true;
    pList.Clear();
    pList.Load( pWhere );
    if ( !String.IsNullOrEmpty( m_sSortField ) )
    {
      bSuccess = pList.Sort( m_sSortField, m_bSortAscending );
    }
    return bSuccess;
  }

  //
  // MoveTo( pList, iPos, ref iOnPos )
  //
  // The record at iPos, which becomes the position iOnPos; null past either end.
  //
  protected MutableEntity MoveTo( ListManager pList, Int32 iPos, ref Int32 iOnPos )
  {
    MutableEntity pItem = null;
    if ( ( iPos >= 0 ) && ( iPos < pList.Count ) )
    {
      pItem = (MutableEntity)pList[iPos];
      iOnPos = iPos;
    }
    return pItem;
  }

  //
  // SaveListRecord( pList, pItem, ref iOnPos )
  //
  // Saves the record; one being added joins the end of the list and becomes the position.
  //
  protected Boolean SaveListRecord( ListManager pList, MutableEntity pItem, ref Int32 iOnPos )
  {
    Boolean bSuccess = false;
    try
    {
      pItem.Update();
      if ( m_bAddingRecord )
      {
        iOnPos = pList.Add( pItem );
      }
      m_bAddingRecord = false;
      bSuccess = true;
    }
    catch( System.Exception ex )
    {
      Module1.SellazaErrorLogWrite( ex.ToString( ), ex );
    }
    return bSuccess;
  }

  //
  // CancelListRecord( pList, pItem, iOnPos )
  //
  // Drops the record's changes, or the record being added; returns the record at the position.
  //
  protected MutableEntity CancelListRecord( ListManager pList, MutableEntity pItem, Int32 iOnPos )
  {
    if ( pItem != null )
    {
      pItem.Cancel();
    }
    m_bAddingRecord = false;
    pItem = MoveTo( pList, iOnPos, ref iOnPos );
    return pItem;
  }

  //
  // DeleteListRecord( pList, sID )
  //
  protected Boolean DeleteListRecord( ListManager pList, String sID )
  {
    Boolean bSuccess = false;
    Int32 iPos = pList.IndexOf( sID );
    if ( iPos >= 0 )
    {
      ((MutableEntity)pList[iPos]).Delete();
      pList.RemoveAt( iPos );
      bSuccess = true;
    }
    return bSuccess;
  }

  //
  // InternalGetFieldAs( pFieldDesc, pItem, pType, pDefault )
  //
  // The value of the field as pType, or pDefault when the field or its value is missing.
  //
  protected Object InternalGetFieldAs( DBFieldDescriptor pFieldDesc, Object pItem, Type pType, Object pDefault )
  {
    Object pValue = pDefault;
    try
    {
      if ( ( pFieldDesc != null ) && ( pItem != null ) && ( pFieldDesc.GetValue( pItem ) != null ) )
      {
        pValue = Convert.ChangeType( pFieldDesc.GetValue( pItem ), pType, CultureInfo.InvariantCulture );
      }
    }
    catch( System.Exception ex )
    {
      Module1.SellazaErrorLogWrite( "InternalGetFieldAs(" + pFieldDesc.ColumnName + ")", ex );
    }
    return pValue;
  }

  protected DateTime InternalGetFieldAsDate( DBFieldDescriptor pFieldDesc, Object pItem )
  {
    DateTime dValue = (DateTime)InternalGetFieldAs( pFieldDesc, pItem, typeof(DateTime), DateTime.MinValue );
    return dValue;
  }

  protected Int32 InternalGetFieldAsInt( DBFieldDescriptor pFieldDesc, Object pItem )
  {
    Int32 iValue = (Int32)InternalGetFieldAs( pFieldDesc, pItem, typeof(Int32), -1 );
    return iValue;
  }

  protected Boolean InternalGetFieldAsBool( DBFieldDescriptor pFieldDesc, Object pItem )
  {
    Boolean bValue = (Boolean)InternalGetFieldAs( pFieldDesc, pItem, typeof(Boolean), false );
    return bValue;
  }

  protected Double InternalGetFieldAsDouble( DBFieldDescriptor pFieldDesc, Object pItem )
  {
    Double dValue = (Double)InternalGetFieldAs( pFieldDesc, pItem, typeof(Double), -1.0 );
    return dValue;
  }

  //
  // The string form of a field; phone fields read through the phone manager.
  //
  protected String InternalGetFieldAsString( DBFieldDescriptor pFieldDesc, MutableEntity pItem )
  {
    String sValue = null;
    if ( ( pFieldDesc is PhoneNumberFieldDescriptor ) && ( pItem != null ) )
    {
      sValue = GetPhoneFieldAsString( pFieldDesc.ColumnName, pItem );
    }
    else
    {
      sValue = (String)InternalGetFieldAs( pFieldDesc, pItem, typeof(String), "" );
    }
    return sValue;
  }

  //
  // Sets a field from its string form, converted to the field's type; an empty string clears it.
  //
  protected Boolean InternalSetField( DBFieldDescriptor pFieldDesc, MutableEntity pItem, String sValue )
  {
    Boolean bSetOk = false;
    Type pType = typeof(String);
    try
    {
      switch ( pFieldDesc.ACTFieldType )
      {
        case FieldDataType.Phone:
          SetPhoneField( (PhoneNumberFieldDescriptor)pFieldDesc, sValue, pItem );
          return true;
        case FieldDataType.Date:   pType = typeof(DateTime); break;
        case FieldDataType.Number: pType = typeof(Int32); break;
        case FieldDataType.YesNo:  pType = typeof(Boolean); break;
        case CurrencyFieldType1:
        case CurrencyFieldType2:   pType = typeof(Decimal); break;
      }
      bSetOk = InternalSetValue( pFieldDesc, pItem, ( sValue == "" ) ? null : Convert.ChangeType( sValue, pType, CultureInfo.InvariantCulture ) );
    }
    catch( System.Exception ex )
    {
      Module1.SellazaErrorLogWrite( "InternalSetField(" + sValue + ")", ex );
    }
    return bSetOk;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  protected virtual Boolean InternalSetField( DBFieldDescriptor pFieldDesc, Object pItem, ref bool bValue )
  {
    Boolean bSetOk = InternalSetValue( pFieldDesc, pItem, bValue );
    return bSetOk;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  protected virtual Boolean InternalSetField( DBFieldDescriptor pFieldDesc, Object pItem, ref int iValue )
  {
    Boolean bSetOk = InternalSetValue( pFieldDesc, pItem, iValue );
    return bSetOk;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  protected virtual Boolean InternalSetField( DBFieldDescriptor pFieldDesc, Object pItem, ref DateTime dValue )
  {
    Boolean bSetOk = InternalSetValue( pFieldDesc, pItem, dValue );
    return bSetOk;
  }

  protected Boolean InternalSetValue( DBFieldDescriptor pFieldDesc, Object pItem, Object pValue )
  {
    Boolean bSetOk = false;
    try
    {
      if ( pFieldDesc != null )
      {
        pFieldDesc.SetValue( pItem, pValue );
        bSetOk = true;
      }
    }
    catch( System.Exception ex )
    {
      Module1.SellazaErrorLogWrite( ex.ToString( ), ex );
    }
    return bSetOk;
  }
};
