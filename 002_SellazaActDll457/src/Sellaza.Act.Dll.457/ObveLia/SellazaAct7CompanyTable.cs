/*
 * Presents a company record through the shared table interface. Each typed getter and setter turns
 * the field name into a descriptor with GetFieldDescriptor, then passes it with the current
 * company m_pCompany to the matching Internal helper. Both constructors leave m_pCompany null.
 */
using System;
using SellazaAct7Lists;
using Act.Framework.Companies;
using Act.Framework;

namespace ObveLia {
	internal partial class SellazaAct7CompanyTable : SellazaAct7Table {
		/// <summary>
		/// List of companies, built from the framework with the 'Y' code. Left null by the
		/// parameterless constructor.
		/// </summary>
		protected ListManager		    m_pCompanies;
		/// <summary>
		/// Company that every getter and setter here reads or writes. Starts null in both
		/// constructors.
		/// </summary>
		protected Company			    m_pCompany;

		public SellazaAct7CompanyTable(ActFramework pActFW): base(pActFW)
		{
			m_pCompany=null;

			m_pCompanies=new ListManager(pActFW,'Y');
		}
		/// <summary>
		/// Builds the table without a framework, so m_pCompanies stays null as well as m_pCompany.
		/// </summary>
		public SellazaAct7CompanyTable()
		{
			m_pCompanies=null;
			m_pCompany=null;
		}

		/// <summary>
		/// sTypes is ignored; the call goes to the two-argument Sort overload.
		/// </summary>
		public override bool Sort(string sTypes,string sField,bool bAscending)
		{
			bool	bReturn;
			bReturn=Sort(sField,bAscending);
			return bReturn;
		}

		/// <summary>
		/// Companies have no sub-record mode, so the position is always m_iDBPos.
		/// </summary>
		public override int GetPos()
		{
			int	iReturn;
			iReturn=m_iDBPos;
			return iReturn;
		}

		public override DateTime GetFieldAsDate(string sFieldName)
		{

			DateTime				dReturn;
			// The name is resolved to a descriptor first, then the date is read from the current
			// company.
			dReturn=InternalGetFieldAsDate(GetFieldDescriptor(sFieldName),m_pCompany);
			return dReturn;
		}

		public override int GetFieldAsInt(string sFieldName)
		{
			int		iReturn;
			iReturn=InternalGetFieldAsInt(GetFieldDescriptor(sFieldName),m_pCompany);
			return iReturn;
		}

		public override bool GetFieldAsBool(string sFieldName)
		{
			bool	bReturn;
			bReturn=InternalGetFieldAsBool(GetFieldDescriptor(sFieldName),m_pCompany);
			return bReturn;
		}

		/// <summary>
		/// The value is passed by ref to InternalSetField as is, so any change that helper makes
		/// reaches the caller.
		/// </summary>
		public override bool SetField(string sFieldName,ref double dValue)
		{
			bool	bReturn;
			bReturn=InternalSetField(GetFieldDescriptor(sFieldName),m_pCompany,ref dValue);
			return bReturn;
		}

		public override bool SetField(string sFieldName,ref bool bValue)
		{
			bool	bReturn;
			bReturn=InternalSetField(GetFieldDescriptor(sFieldName),m_pCompany,ref bValue);
			return bReturn;
		}

		public override bool SetField(string sFieldName, ref int iValue)
		{
			bool	bReturn;
			bReturn=InternalSetField(GetFieldDescriptor(sFieldName),m_pCompany,ref iValue);
			return bReturn;
		}

		public override bool SetField(string sFieldName,ref DateTime dValue)
		{
			bool	bReturn;
			bReturn=InternalSetField(GetFieldDescriptor(sFieldName),m_pCompany,ref dValue);
			return bReturn;
		}

		/// <summary>
		/// Returns true without changing any state.
		/// </summary>
		public override bool EditRecord() {
			bool	bReturn=true;
			return bReturn;
		}

		/// <summary>
		/// Passes straight to the base implementation.
		/// </summary>
		public override bool SetFlag(string sFlag,bool bValue) {
			bool	bReturn;
			bReturn=base.SetFlag(sFlag,bValue);
			return bReturn;
		}

	}

}
