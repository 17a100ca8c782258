/*
 * Updates statistics from a StatEntry, optionally deleting it, or from a Guid.
 */
using System;
using Renvetec.Common;

namespace Renvetec.BusinessLayer.Stats
{
    public interface IStatHelper
    {
        void Update(StatEntry statEntry, bool delete);

        void Update(StatEntry statEntry);

        void Update(Guid statEntry);
    }
}
