using System;

namespace Renvetec.BusinessLayer.Saga
{
    /// <summary>
    /// The saga an item was put in, and whether the saga was made for it
    /// </summary>
    public class AddToSagaResult
    {
        /// <summary>
        /// Null when no saga was found or made for the item.
        /// </summary>
        public Guid? Saga { get; set; }

        public bool IsNewSaga { get; set; }
    }
}
