/*
 * Implements IRequest with the ApiKey and AuthKey pair, plus a ProductId Guid, a PaymentMode value
 * and a Language string, all settable by the sender.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class BuyMarketItemRequest : IRequest
	{
        #region IRequest Members
        public System.Guid ApiKey
        {
            get;
            set;
        }
        public System.Guid AuthKey
		{
			get;
			set;
		}
		#endregion

		public System.Guid ProductId
		{
			get;
			set;
		}

		public PaymentMode PaymentMode
		{
			get;
			set;
		}

		public string Language { get; set; }
	}
}
