using System;
using System.Collections;
using System.Linq;
using Act.Framework;
using Act.Framework.Database;
using Act.Framework.MutableEntities;

namespace SellazaAct7Lists
{
//
// CLASS  NAME: ListManager
// DESCRIPTION: The records of one ACT! table, in the table's order: 'C' contacts, 'Y' companies,
//              'G' groups, 'O' opportunities, 'P' opportunity products, 'N' notes, 'H' histories
//              and 'A' activities.
//
internal class ListManager : ArrayList
{
  public ListManager( ActFramework pActFW, char cType )
  {
    switch ( cType )
    {
      case 'C': m_pManager = pActFW.Contacts; break;
      case 'Y': m_pManager = pActFW.Companies; break;
      case 'G': m_pManager = pActFW.Groups; break;
      case 'O': m_pManager = pActFW.Opportunities; break;
      case 'P': m_pManager = pActFW.Products; break;
      case 'N': m_pManager = pActFW.Notes; break;
      case 'H': m_pManager = pActFW.Histories; break;
      default:  m_pManager = pActFW.Activities; break;
    }
  }

  public DBFieldDescriptor GetFieldDescriptor( String sFieldName )
  {
    DBFieldDescriptor pFieldDesc = m_pManager.GetFieldDescriptor( sFieldName );
    return pFieldDesc;
  }

  public DBFieldDescriptor[] GetFieldDescriptors()
  {
    DBFieldDescriptor[] pFields = m_pManager.GetFieldDescriptors();
    return pFields;
  }

  // A new record of this table; the database has it once it is updated.
  public MutableEntity CreateRecord()
  {
    MutableEntity pItem = m_pManager.CreateEntity();
    return pItem;
  }

  //
  // Appends the records of the database that pWhere takes (all when it is null).
  //
  public void Load( Predicate<MutableEntity> pWhere )
  {
    foreach ( MutableEntity pItem in m_pManager.GetEntities() )
    {
      if ( ( pWhere == null ) || pWhere( pItem ) )
      {
        Add( pItem );
      }
    }
  }

  public Int32 IndexOf( String sId )
  {
    Int32 iPos;
    for ( iPos = Count - 1; iPos >= 0; iPos-- )
    {
      if ( ((MutableEntity)this[iPos]).ID.ToString() == sId )
      {
        break;
      }
    }
    return iPos;
  }

  //
  // Orders the records by a field's value, empty values first; false for an unknown field.
  //
  public Boolean Sort( String sField, Boolean bAscending )
  {
    DBFieldDescriptor pFieldDesc = GetFieldDescriptor( sField );
    if ( pFieldDesc == null )
    {
      return false;
    }
    Object[] pItems = bAscending ? ToArray().OrderBy( pItem => pFieldDesc.GetValue( pItem ) ).ToArray()
                                 : ToArray().OrderByDescending( pItem => pFieldDesc.GetValue( pItem ) ).ToArray();
    Clear();
    AddRange( pItems );
    return true;
  }

  protected EntityManager m_pManager;
};
}
