/*
 * Presents an opportunity record through the shared table interface, with a sub-record mode for
 * its products. When m_bSubRecord is true, GetPos, GetFieldAsBool and the SetField overloads go to
 * product-level helpers and m_iOnSubRecord. Otherwise they go through GetFieldDescriptor to the
 * Internal helpers with m_pOpportunity. GetManager maps the opportunity's manager name to the ID
 * of a framework user.
 */
using System;
using SellazaAct7Lists;
using Act.Framework.Contacts;
using Act.Framework;
using Act.Framework.Opportunities;

namespace ObveLia {
	internal partial class SellazaAct7OpportunityTable : SellazaAct7Table {
		protected ListManager m_pOpportunities;
		protected Opportunity m_pOpportunity;
		protected OpportunityProduct m_pOpportunityProduct;
		/// <summary>
		/// Switch that sends position, bool reads and setters to the product helpers instead of the
		/// opportunity.
		/// </summary>
		protected bool m_bSubRecord;
		/// <summary>
		/// Position reported by GetPos while in sub-record mode.
		/// </summary>
		protected int m_iOnSubRecord;
		protected bool m_bFilterCleared;
		protected ListManager m_pProducts;
		protected Contact m_pContact;
		/// <summary>
		/// Process and stage names; EditRecord clears both.
		/// </summary>
		protected string m_sProcessName;
		protected string m_sStageName;
		protected string m_psSyncManagerId;
		/// <summary>
		/// Creates the opportunity list with the 'O' code. The products list, contact and current
		/// records all start null.
		/// </summary>
		public SellazaAct7OpportunityTable(ActFramework pActFW)
			: base(pActFW) {
			m_pOpportunity=null;
			m_pOpportunityProduct=null;
			m_pOpportunities=new ListManager(pActFW,'O');
			m_bSubRecord=false;
			m_iOnSubRecord=0;
			m_pContact=null;
			m_sProcessName=null;
			m_sStageName=null;
			m_bFilterCleared=false;
			m_psSyncManagerId=null;
			m_pProducts=null;
		}

		public SellazaAct7OpportunityTable() {
			m_pOpportunities=null;
			m_pOpportunity=null;
			m_pOpportunityProduct=null;
			m_bSubRecord=false;
			m_iOnSubRecord=0;
			m_pContact=null;
			m_sProcessName=null;
			m_sStageName=null;
			m_bFilterCleared=false;
			m_psSyncManagerId=null;
			m_pProducts=null;

		}

		public override bool Sort(string sTypes,string sField,bool bAscending) {
			bool bReturn;
			bReturn=Sort(sField,bAscending);
			return bReturn;
		}

		public override int GetPos() {
			int iReturn;
			// For example, with m_bSubRecord true and m_iOnSubRecord 2, the result is 2 whatever
			// m_iDBPos holds.
			if(m_bSubRecord) {
				iReturn=m_iOnSubRecord;
			}
			else {
				iReturn=m_iDBPos;
			}
			return iReturn;
		}

		public override bool GetFieldAsBool(string sFieldName) {
			bool bReturn;
			// In sub-record mode the raw name goes to the product helper, with no descriptor
			// lookup.
			if(m_bSubRecord) {
				bReturn=GetProductFieldAsBool(sFieldName);
			}
			else {
				bReturn=InternalGetFieldAsBool(GetFieldDescriptor(sFieldName),m_pOpportunity);
			}
			return bReturn;
		}

		public override bool SetField(string sFieldName,ref double dValue) {
			bool bReturn;
			if(m_bSubRecord) {
				bReturn=SetProductField(sFieldName,ref dValue);
			}
			else {
				bReturn=InternalSetField(GetFieldDescriptor(sFieldName),m_pOpportunity,ref dValue);
			}
			return bReturn;
		}

		public override bool SetField(string sFieldName,ref bool bValue) {
			bool bReturn;
			if(m_bSubRecord) {
				bReturn=SetProductField(sFieldName,ref bValue);
			}
			else {
				bReturn=InternalSetField(GetFieldDescriptor(sFieldName),m_pOpportunity,ref bValue);
			}
			return bReturn;
		}

		public override bool SetField(string sFieldName,ref int iValue) {
			bool bReturn;
			if(m_bSubRecord) {
				bReturn=SetProductField(sFieldName,ref iValue);
			}
			else {
				bReturn=InternalSetField(GetFieldDescriptor(sFieldName),m_pOpportunity,ref iValue);
			}
			return bReturn;
		}

		public override  bool EditRecord() {
			// set the processname and stagename to null to ensure that they
			// do not accidentally get passed to a group if a processname/stagename
			// is not specified
			m_sProcessName=null;
			m_sStageName=null;

			// Always reports success.
			bool	bReturn=true;
			return bReturn;
		}

		/// <summary>
		/// Returns the ID, as a string, of the first framework user whose logon or display name
		/// equals the opportunity's Manager. Returns an empty string when no user matches.
		/// </summary>
		public string GetManager() {
			int iManager;
			string sManager;
			string sReturn="";

			sManager=m_pOpportunity.Manager;

			for(iManager=0;iManager<m_pActFW.Users.Users.Length;++iManager) {
				// Either name may match. The loop returns on the first hit, so a later user with
				// the same name is never reached.
				if(m_pActFW.Users.Users[iManager].UserLogOn.Equals(sManager) || m_pActFW.Users.Users[iManager].DisplayName.Equals(sManager)) {
					sReturn = m_pActFW.Users.Users[iManager].ID.ToString();
					return sReturn;
				}
			}

			return sReturn;
		}

		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		protected string GetOpportunityInvisibleGroups() {
			string sReturn;
			sReturn="";
			return sReturn;
		}
	}

}
