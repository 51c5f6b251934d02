/*
 * Adds a text StudentNumber column to Is_In_Group by executing Script. Existing rows hold NULL in
 * it until the v8_03_004 migration fills it from Student through UserID.
 */
using Dapper;
using System;
using System.Data;

namespace Alchemy.Player.Infrastructure.Dapper.Migrations
{
    public class v8_01_008: Migration
    {
        public override BriraTix.Core.Models.Version Version => new BriraTix.Core.Models.Version("8.01.008");

        protected override string Script => @"
            -- Create the new columns

            ALTER TABLE Is_In_Group
            ADD COLUMN StudentNumber TEXT;";

        public override void RunUpdate(IDbTransaction transaction)
        {
            // Create the new columns.
            transaction.Connection.Execute(Script);

        }
    }
}
