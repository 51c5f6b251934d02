using System;
using System.Data;

namespace Alchemy.Player.Infrastructure.Dapper.Migrations
{
    /// <summary>
    /// Adds LearningPlanRequirements.Priority only if it is missing, so the step can run on
    /// databases that already have the column as well as on ones that do not.
    /// </summary>
    public class v8_01_000 : Migration
    {
        public override BriraTix.Core.Models.Version Version => new BriraTix.Core.Models.Version("8.01.000");

        protected override string Script { get; }

        /// <summary>
        /// This is a bulletproof update to ensure that whether in new or old databases, this will be applied.
        /// If found missing, this will add the column to the table.
        /// </summary>
        /// <param name="transaction"></param>
        public override void RunUpdate(IDbTransaction transaction)
        {
            var columnsLearningPlanRequirements = GetColumnsForTable(transaction, "LearningPlanRequirements");
            EnsureColumn(columnsLearningPlanRequirements, transaction, "LearningPlanRequirements", "Priority", "INTEGER");
        }
    }
}
