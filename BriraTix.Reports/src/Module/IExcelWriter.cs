/*
 * Contract for writing report rows and their date range to a file path, under a settable locale.
 */
using BriraTix.Reports.Model;
using System;
using System.Collections.Generic;

namespace BriraTix.Reports.Module
{
    public interface IExcelWriter
    {
        string Locale { get; set; }
        void WriteTo(string path, IEnumerable<ExcelRow> rows, DateTime startDate, DateTime endDate);
    }
}
