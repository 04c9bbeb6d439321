/*
 * Holds one card transaction record as settable properties. The constructor calls Initialise, so a
 * new instance starts with IDs of -1, empty strings, zero amounts and rate, Downloaded false and
 * DateCreated at the current local time.
 */
using System;



namespace BelraBex {
	public class BidvestTransaction {
		public int TransactionID {
			get;
			set;
		}

		public int AccountID {
			get;
			set;
		}

		public int ReservationID {
			get;
			set;
		}

		public int ContactID {
			get;
			set;
		}

		public int VenueID {
			get;
			set;
		}

		public decimal Amount {
			get;
			set;
		}

		public string CreditCardReference {
			get;
			set;
		}

		public DateTime DateCreated {
			get;
			set;
		}

		public string Comments {
			get;
			set;
		}

		public float LordaliaPerc {
			get;
			set;
		}
		public string CurrencyCode {
			get;
			set;
		}
		public decimal ExchangeRate {
			get;
			set;
		}

		public bool Downloaded { get; set; }

		public BidvestTransaction(){
			Initialise();
		}
		/// <summary>
		/// Can be called again to reset an existing instance; DateCreated is then restamped with
		/// the time of that call.
		/// </summary>
		public void Initialise() {
			TransactionID = -1;
			AccountID = -1;
			ReservationID = -1;
			ContactID = -1;
			VenueID = -1;
			Amount = 0;
			CreditCardReference = "";
			DateCreated = DateTime.Now;
			Comments = "";
			LordaliaPerc = 0;
			CurrencyCode = "";
			ExchangeRate = 0;
			Downloaded = false;
		}
	}
}
