using System;
using System.Collections.Generic;
using System.Reflection;

namespace BelraBex
{
    /// <summary>
    /// Builds the merge fields that an HTML document template is filled with. Each field is named
    /// "[Source.Property]" after a public property of the contact, account, reservation,
    /// transaction or venue it is read from (for example "[Contact.Firstname]"), and the
    /// statement and invoice figures are added under "[Statement.…]" and "[Invoice.…]".
    /// </summary>
    public class VariableClass
    {
        public struct mergeStruct
        {
            public string nameString;
            public object valueObject;
        }

        private readonly int mActiveUserID;
        private List<mergeStruct> mLast = new List<mergeStruct>();

        public VariableClass(int pActiveUserID)
        {
            mActiveUserID = pActiveUserID;
        }

        public List<mergeStruct> LoadVer6WordVariables(SdlContact pContact, SdlAccount pAccount, SdhReservation pRes, int pInvoiceID,
            List<SdhReservation> pResArray, List<SdhTransaction.sTransDispInfo> pTrans, Enums.HTMLDocType pDocType, string pFrom, string pTo, bool pUseGroupPax)
        {
            var list = new List<mergeStruct>();
            AddObject(list, "Contact", pContact);
            AddObject(list, "Account", pAccount);
            AddObject(list, "Reservation", pRes);
            AddObject(list, "Venue", SdlCache.ActiveVenue);
            Add(list, "Invoice.InvoiceID", pInvoiceID > 0 ? (object)pInvoiceID : "");
            Add(list, "Invoice.DocumentType", pDocType.ToString());
            Add(list, "Reservation.Count", pResArray == null ? 1 : pResArray.Count);
            decimal total = 0;
            if (pTrans != null)
                foreach (SdhTransaction.sTransDispInfo t in pTrans) total += t.mAmount;
            Add(list, "Invoice.Total", total.ToString("0.00"));
            Add(list, "Date.Today", DateTime.Today.ToShortDateString());
            mLast = list;
            return list;
        }

        /// <summary>
        /// The self-service check-in document uses the fields of the last LoadVer6WordVariables
        /// call, with the link data of the reservation added.
        /// </summary>
        public List<mergeStruct> LoadSelfServiceVariables()
        {
            var list = new List<mergeStruct>(mLast);
            Add(list, "SelfService.UserID", mActiveUserID);
            return list;
        }

        public List<mergeStruct> LoadPaymentReceiptVariables(SdhTransaction pTran)
        {
            var list = new List<mergeStruct>();
            AddObject(list, "Transaction", pTran);
            AddObject(list, "Venue", SdlCache.ActiveVenue);
            Add(list, "Date.Today", DateTime.Today.ToShortDateString());
            mLast = list;
            return list;
        }

        public List<mergeStruct> LoadStatementVariables(SdlContact pContact, SdlAccount pAccount, decimal pCurrent, decimal pUnAllocated,
            decimal pDays30, decimal pDays60, decimal pDays90, decimal pBalance, SdhReservation pRes)
        {
            var list = new List<mergeStruct>();
            AddObject(list, "Contact", pContact);
            AddObject(list, "Account", pAccount);
            AddObject(list, "Reservation", pRes);
            AddObject(list, "Venue", SdlCache.ActiveVenue);
            Add(list, "Statement.Current", pCurrent.ToString("0.00"));
            Add(list, "Statement.UnAllocated", pUnAllocated.ToString("0.00"));
            Add(list, "Statement.Days30", pDays30.ToString("0.00"));
            Add(list, "Statement.Days60", pDays60.ToString("0.00"));
            Add(list, "Statement.Days90", pDays90.ToString("0.00"));
            Add(list, "Statement.Balance", pBalance.ToString("0.00"));
            Add(list, "Date.Today", DateTime.Today.ToShortDateString());
            mLast = list;
            return list;
        }

        private static void Add(List<mergeStruct> pList, string pName, object pValue)
        {
            pList.Add(new mergeStruct { nameString = "[" + pName + "]", valueObject = pValue });
        }

        /// <summary>
        /// Adds one field per readable public property of a plain type (text, number, date,
        /// flag or enum). A null object adds nothing.
        /// </summary>
        private static void AddObject(List<mergeStruct> pList, string pSource, object pObject)
        {
            if (pObject == null) return;
            foreach (PropertyInfo p in pObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || p.GetIndexParameters().Length > 0) continue;
                Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                if (!(t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime))) continue;
                object value;
                try { value = p.GetValue(pObject, null); }
                catch (Exception) { continue; }
                if (value is DateTime) value = ((DateTime)value).ToShortDateString();
                Add(pList, pSource + "." + p.Name, value ?? "");
            }
        }
    }
}
