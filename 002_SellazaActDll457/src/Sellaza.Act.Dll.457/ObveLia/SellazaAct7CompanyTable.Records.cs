/*
 * Serves the company records as a cursor table. Every method works on the list m_pCompanies and
 * the current company m_pCompany, whose position m_iDBPos MoveTo writes back through its ref
 * argument. Field reads and writes look up the field descriptor by name and then act on
 * m_pCompany. A new company from AddRecord lives only in m_pCompany until SaveRecord or
 * CancelRecord hands it to the shared list helpers.
 */
using System;
using System.Collections;
using Act.Framework.Companies;
using Act.Framework.Database;

namespace ObveLia {
	//
	// SellazaAct7CompanyTable: the records of the company table.
	//
	internal partial class SellazaAct7CompanyTable {
		public override bool Open() {
			bool	bReturn;
			bReturn=RefreshTable();
			return bReturn;
		}

		public override bool Sort(string sField,bool bAscending) {
			bool	bReturn;
			bReturn=SortBy(sField,bAscending);
			return bReturn;
		}

		public override bool RefreshTable() {
			bool	bReturn;
			bReturn=Reload(m_pCompanies,null);
			return bReturn;
		}

		public override ArrayList GetFieldList() {
			ArrayList	aReturn;
			aReturn=CreateFieldList(m_pCompanies.GetFieldDescriptors());
			return aReturn;
		}

		protected override DBFieldDescriptor GetFieldDescriptor(string sFieldName) {
			DBFieldDescriptor	pReturn;
			pReturn=m_pCompanies.GetFieldDescriptor(sFieldName);
			return pReturn;
		}

		public override int GetCount() {
			int	iReturn;
			iReturn=m_pCompanies.Count;
			return iReturn;
		}

		public override bool MoveFirst() {
			bool	bReturn;
			bReturn=MoveToPos(0);
			return bReturn;
		}

		public override bool MoveNext() {
			bool	bReturn;
			// Steps from m_iDBPos, so it relies on MoveTo having written that position back on
			// every earlier move.
			bReturn=MoveToPos(m_iDBPos+1);
			return bReturn;
		}

		public override bool MoveToPos(int iPos) {
			bool	bReturn;
			// A null from MoveTo clears m_pCompany as well and makes the result false.
			m_pCompany=(Company)MoveTo(m_pCompanies,iPos,ref m_iDBPos);
			bReturn=m_pCompany!=null;
			return bReturn;
		}

		public override bool MoveToRecord(string sId) {
			bool	bReturn;
			bReturn=MoveToPos(m_pCompanies.IndexOf(sId));
			return bReturn;
		}

		public override string GetFieldAsString(string sFieldName) {
			string	sReturn;
			sReturn=InternalGetFieldAsString(GetFieldDescriptor(sFieldName),m_pCompany);
			return sReturn;
		}

		public override double GetFieldAsDouble(string sFieldName) {
			double	dReturn;
			dReturn=InternalGetFieldAsDouble(GetFieldDescriptor(sFieldName),m_pCompany);
			return dReturn;
		}

		public override bool SetField(string sFieldName,string sValue) {
			bool	bReturn;
			bReturn=InternalSetField(GetFieldDescriptor(sFieldName),m_pCompany,sValue);
			return bReturn;
		}

		public override bool AddRecord() {
			bool	bReturn=true;
			m_pCompany=(Company)m_pCompanies.CreateRecord();
			// Marks the table as adding; SetField calls from here on write to the new, not yet
			// saved company.
			m_bAddingRecord=true;
			return bReturn;
		}

		public override bool SaveRecord() {
			bool	bReturn;
			bReturn=SaveListRecord(m_pCompanies,m_pCompany,ref m_iDBPos);
			return bReturn;
		}

		public override bool CancelRecord() {
			bool	bReturn=true;
			m_pCompany=(Company)CancelListRecord(m_pCompanies,m_pCompany,m_iDBPos);
			return bReturn;
		}

		public override bool DeleteRecord(string sID,bool bDeleteChildren) {
			bool	bReturn;
			bReturn=DeleteListRecord(m_pCompanies,sID);
			return bReturn;
		}
	}
}
