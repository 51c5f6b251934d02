using System;
using System.Data;

namespace Alchemy.Player.Infrastructure.Dapper.Migrations
{
    /// <summary>
    /// Adds LearningPlan.GracePeriodDays only if it is missing, so the step works on both new and
    /// old databases.
    /// </summary>
    public class v8_01_006 : Migration
    {
        public override BriraTix.Core.Models.Version Version => new BriraTix.Core.Models.Version("8.01.006");

        protected override string Script { get; }
        
        /// <summary>
        /// This is a bulletproof update to ensure that whether in new or old databases, this will be applied.
        /// If found missing, this will add the column to the table.
        /// </summary>
        /// <param name="transaction"></param>
        public override void RunUpdate(IDbTransaction transaction)
        {
            var columnsLearningPlanRequirements = GetColumnsForTable(transaction, "LearningPlan");
            EnsureColumn(columnsLearningPlanRequirements, transaction, "LearningPlan", "GracePeriodDays", "INTEGER");
        }
    }
}
