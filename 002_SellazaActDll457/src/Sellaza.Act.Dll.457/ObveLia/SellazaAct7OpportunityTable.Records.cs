/*
 * Serves opportunities as a cursor table and, while the SubRecord flag is on, serves the products
 * of the current opportunity instead. CurrentList and CurrentRecord pick the list and record for
 * the shared methods. Each list keeps its own position: m_iDBPos for opportunities and
 * m_iOnSubRecord for products. Setting the flag reloads the products under m_pOpportunity, so an
 * opportunity must be positioned first. The product field methods ignore the flag and always act
 * on the current product.
 */
using System;
using System.Collections;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using SellazaAct7Lists;

namespace ObveLia {
	//
	// SellazaAct7OpportunityTable: the opportunities and, while the SubRecord flag is set, the products
	// of the current opportunity as its sub-records.
	//
	internal partial class SellazaAct7OpportunityTable {
		protected ListManager CurrentList {
			// Chosen anew on each call, so flipping m_bSubRecord redirects every later count, move
			// and field access.
			get { return m_bSubRecord ? m_pProducts : m_pOpportunities; }
		}

		protected MutableEntity CurrentRecord {
			get { return m_bSubRecord ? (MutableEntity)m_pOpportunityProduct : m_pOpportunity; }
		}

		public override bool SetFlag(string sFlag,bool bValue) {
			bool bReturn=true;
			if(sFlag=="SubRecord") {
				// Whether the flag is set to true or false, the product list is rebuilt and its
				// cursor reset to 0 with no current product, so a move is needed before product
				// fields can be read.
				m_bSubRecord=bValue;
				m_iOnSubRecord=0;
				m_pOpportunityProduct=null;
				m_pProducts=new ListManager(m_pActFW,'P');
				// Parent must be non-null as well as equal, so with no current opportunity the
				// list stays empty instead of matching parentless products.
				m_pProducts.Load(pItem => (pItem.Parent!=null) && (pItem.Parent==m_pOpportunity));
			}
			else {
				bReturn=base.SetFlag(sFlag,bValue);
			}
			return bReturn;
		}

		public override bool Open() {
			bool bReturn;
			bReturn=RefreshTable();
			return bReturn;
		}

		public override bool Sort(string sField,bool bAscending) {
			bool bReturn;
			bReturn=SortBy(sField,bAscending);
			return bReturn;
		}

		public override bool RefreshTable() {
			bool bReturn;
			bReturn=Reload(m_pOpportunities,null);
			return bReturn;
		}

		public override ArrayList GetFieldList() {
			ArrayList aReturn;
			aReturn=CreateFieldList(CurrentList.GetFieldDescriptors());
			return aReturn;
		}

		protected override DBFieldDescriptor GetFieldDescriptor(string sFieldName) {
			DBFieldDescriptor pReturn;
			pReturn=CurrentList.GetFieldDescriptor(sFieldName);
			return pReturn;
		}

		public override int GetCount() {
			int iReturn;
			iReturn=CurrentList.Count;
			return iReturn;
		}

		public override bool MoveFirst() {
			bool bReturn;
			bReturn=MoveToPos(0);
			return bReturn;
		}

		public override bool MoveNext() {
			bool bReturn;
			bReturn=MoveToPos(GetPos()+1);
			return bReturn;
		}

		public override bool MoveToPos(int iPos) {
			bool bReturn;
			if(m_bSubRecord) {
				// Only the cursor of the active list moves; the current opportunity and m_iDBPos
				// stay as they were while stepping through products.
				m_pOpportunityProduct=(OpportunityProduct)MoveTo(m_pProducts,iPos,ref m_iOnSubRecord);
			}
			else {
				m_pOpportunity=(Opportunity)MoveTo(m_pOpportunities,iPos,ref m_iDBPos);
			}
			bReturn=CurrentRecord!=null;
			return bReturn;
		}

		public override bool MoveToRecord(string sId) {
			bool bReturn;
			// ListManager.IndexOf scans from the end, so a duplicate id gives the last match, and
			// an id that is not there passes -1 to MoveToPos.
			bReturn=MoveToPos(CurrentList.IndexOf(sId));
			return bReturn;
		}

		public override string GetFieldAsString(string sFieldName) {
			string sReturn;
			sReturn=InternalGetFieldAsString(GetFieldDescriptor(sFieldName),CurrentRecord);
			return sReturn;
		}

		public override DateTime GetFieldAsDate(string sFieldName) {
			DateTime dReturn;
			dReturn=InternalGetFieldAsDate(GetFieldDescriptor(sFieldName),CurrentRecord);
			return dReturn;
		}

		public override int GetFieldAsInt(string sFieldName) {
			int iReturn;
			iReturn=InternalGetFieldAsInt(GetFieldDescriptor(sFieldName),CurrentRecord);
			return iReturn;
		}

		public override double GetFieldAsDouble(string sFieldName) {
			double dReturn;
			dReturn=InternalGetFieldAsDouble(GetFieldDescriptor(sFieldName),CurrentRecord);
			return dReturn;
		}

		public override bool SetField(string sFieldName,ref DateTime dValue) {
			bool bReturn;
			bReturn=InternalSetField(GetFieldDescriptor(sFieldName),CurrentRecord,ref dValue);
			return bReturn;
		}

		public override bool SetField(string sFieldName,string sValue) {
			bool bReturn;
			bReturn=InternalSetField(GetFieldDescriptor(sFieldName),CurrentRecord,sValue);
			return bReturn;
		}

		//
		// The product sub-record's fields.
		//
		public bool GetProductFieldAsBool(string sFieldName) {
			bool bReturn;
			// Reads m_pOpportunityProduct whatever the flag is, i.e. the product last reached
			// through a product move or AddRecord.
			bReturn=InternalGetFieldAsBool(m_pProducts.GetFieldDescriptor(sFieldName),m_pOpportunityProduct);
			return bReturn;
		}

		public bool SetProductField(string sFieldName,ref double dValue) {
			bool bReturn;
			bReturn=InternalSetField(m_pProducts.GetFieldDescriptor(sFieldName),m_pOpportunityProduct,ref dValue);
			return bReturn;
		}

		public bool SetProductField(string sFieldName,ref bool bValue) {
			bool bReturn;
			bReturn=InternalSetField(m_pProducts.GetFieldDescriptor(sFieldName),m_pOpportunityProduct,ref bValue);
			return bReturn;
		}

		public bool SetProductField(string sFieldName,ref int iValue) {
			bool bReturn;
			bReturn=InternalSetField(m_pProducts.GetFieldDescriptor(sFieldName),m_pOpportunityProduct,ref iValue);
			return bReturn;
		}

		public override bool AddRecord() {
			bool bReturn=true;
			if(m_bSubRecord) {
				m_pOpportunityProduct=(OpportunityProduct)m_pProducts.CreateRecord();
				// Linking the new product to the current opportunity is what lets the Parent test
				// in SetFlag find it on the next product reload.
				m_pOpportunityProduct.Parent=m_pOpportunity;
			}
			else {
				m_pOpportunity=(Opportunity)m_pOpportunities.CreateRecord();
			}
			// Set in both modes; the new entity is held only as the current record until
			// SaveRecord or CancelRecord.
			m_bAddingRecord=true;
			return bReturn;
		}

		public override bool SaveRecord() {
			bool bReturn;
			if(m_bSubRecord) {
				bReturn=SaveListRecord(m_pProducts,m_pOpportunityProduct,ref m_iOnSubRecord);
			}
			else {
				bReturn=SaveListRecord(m_pOpportunities,m_pOpportunity,ref m_iDBPos);
			}
			return bReturn;
		}

		public override bool CancelRecord() {
			bool bReturn=true;
			if(m_bSubRecord) {
				m_pOpportunityProduct=(OpportunityProduct)CancelListRecord(m_pProducts,m_pOpportunityProduct,m_iOnSubRecord);
			}
			else {
				m_pOpportunity=(Opportunity)CancelListRecord(m_pOpportunities,m_pOpportunity,m_iDBPos);
			}
			return bReturn;
		}

		public override bool DeleteRecord(string sID,bool bDeleteChildren) {
			bool bReturn;
			// Deletes from whichever list is active, so in sub-record mode the id must be a
			// product's.
			bReturn=DeleteListRecord(CurrentList,sID);
			return bReturn;
		}
	}
}
