using System;
using Act.Framework.Database;

namespace ObveLia
{
	internal partial class SellazaActivityListSplit
	{
		//
		// One list item per activity type in m_sTypes (type ids, comma separated) over m_dtStart..m_dtEnd,
		// then the activities of each item into the list.
		//
		protected void CreateBaseListItems() {
			DBFieldDescriptor	pType=m_pActFW.Activities.GetFieldDescriptor("ACTIVITYTYPE");
			DBFieldDescriptor	pStart=m_pActFW.Activities.GetFieldDescriptor("STARTTIME");
			foreach(string sType in (m_sTypes ?? "").Split(new char[] {','},StringSplitOptions.RemoveEmptyEntries)) {
				AddListItem(int.Parse(sType),m_dtStart,m_dtEnd);
			}
			foreach(SellazaListItem pItem in m_aList) {
				m_pList.Load(pActivity => pItem.m_iActivityTypeId.Equals(pType.GetValue(pActivity)) && (pStart.GetValue(pActivity) is DateTime) &&
					(DateTime)pStart.GetValue(pActivity)>=pItem.m_dtStart && (DateTime)pStart.GetValue(pActivity)<=pItem.m_dtEnd);
			}
		}
	}
}
