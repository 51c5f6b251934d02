/*
 * Contract for producing report rows for a date range.
 */
using BriraTix.Reports.Model;
using System;
using System.Collections.Generic;

namespace BriraTix.Reports.Module
{
    public interface IDataSerializer
    {
        IEnumerable<ExcelRow> CreateExcelRows(DateTime startDate, DateTime endDate);
    }
}
