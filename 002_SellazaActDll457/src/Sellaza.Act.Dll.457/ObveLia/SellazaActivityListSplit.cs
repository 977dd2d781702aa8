/*
 * Keeps the settings for splitting an activity list: filter, sort, type string, list manager,
 * framework and a start and end date. It then builds the base list items while it is being
 * constructed. Each item is a SellazaListItem with an activity type ID and its own start-to-end
 * range. AddListItem logs each item and then appends it to m_aList.
 */
using System;
using System.Collections;

namespace ObveLia
{
	internal partial class SellazaActivityListSplit
	{
		protected Act.Framework.IFilterCriteria[]				m_pFilter;
		protected string										m_sTypes;
		protected Act.Framework.Activities.ActivitySortCriteria	m_pSort;
		protected SellazaAct7Lists.ListManager						m_pList;
		protected ArrayList										m_aList;
		protected Act.Framework.ActFramework					m_pActFW;
		protected System.DateTime								m_dtStart;
		protected System.DateTime								m_dtEnd;
		public SellazaActivityListSplit(Act.Framework.IFilterCriteria[] pFilter,Act.Framework.Activities.ActivitySortCriteria pSort,string sTypes,SellazaAct7Lists.ListManager pList,Act.Framework.ActFramework pActFW,System.DateTime dtStart,System.DateTime dtEnd) {
			m_pFilter=pFilter;
			m_sTypes=sTypes;
			m_pSort=pSort;
			m_pList=pList;
			m_aList=new ArrayList();
			m_pActFW=pActFW;
			m_dtStart=dtStart;
			m_dtEnd=dtEnd;
			// Runs last, so every field is assigned and m_aList exists before the items are built.
			CreateBaseListItems();
		}

		/// <summary>
		/// Each call is logged and appended. Duplicates and a start after the end are not checked.
		/// </summary>
		protected void AddListItem(int iActivityTypeId,DateTime dtStart,DateTime dtEnd) {
			Module1.SellazaLogWrite("Adding list item: "+iActivityTypeId.ToString()+", Min = "+dtStart.ToString()+", Max = "+dtEnd.ToString());
			m_aList.Add(new SellazaListItem(iActivityTypeId,dtStart,dtEnd));

		}

	}

	/// <summary>
	/// Holds one split item: an activity type ID and its date range, in public fields.
	/// </summary>
	internal class SellazaListItem {
		public int		m_iActivityTypeId;
		public DateTime	m_dtStart;
		public DateTime m_dtEnd;
		public SellazaListItem(int iActivityTypeId,DateTime dtStart,DateTime dtEnd) {
			m_iActivityTypeId=iActivityTypeId;
			m_dtStart=dtStart;
			m_dtEnd=dtEnd;
		}
	}
}
