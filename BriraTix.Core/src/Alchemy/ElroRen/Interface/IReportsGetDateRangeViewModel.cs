/*
 * A read-only start and end date plus a Validate step.
 */
using System;



namespace BriraTix.Core.Interface
{
    public interface IReportsGetDateRangeViewModel
    {
        DateTime StartDate { get; }
        DateTime EndDate { get; }

        void Validate();
    }
}
