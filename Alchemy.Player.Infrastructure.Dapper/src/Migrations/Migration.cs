/*
 * Base for schema migrations on a SQLite database: each subclass supplies a Version, a SQL Script
 * and a RunUpdate that works through the caller's transaction. Each migration shown reads a
 * table's column names once with GetColumnsForTable, then passes that same set to EnsureColumn for
 * every column its script needs, so later checks see columns just added.
 */
using Dapper;
using BriraTix.Core.Interface;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Version = BriraTix.Core.Models.Version;

namespace Alchemy.Player.Infrastructure.Dapper.Migrations;

public abstract class Migration : IMigration
{
	public abstract Version Version { get; }

	protected abstract string Script { get; }

	/// <inheritdoc cref="IMigration.RunUpdate"/>
	public abstract void RunUpdate(IDbTransaction transaction);

	/// <summary>
	/// Returns the names of the columns of the given table.
	/// </summary>
	/// <param name="transaction"></param>
	/// <param name="tableName"></param>
	/// <returns></returns>
	protected HashSet<string> GetColumnsForTable(IDbTransaction transaction, string tableName)
	{
		var result = new List<string>();

		using var reader = transaction.Connection.ExecuteReader("PRAGMA table_info(" + QuoteIdentifier(tableName) + ");", transaction: transaction);
		while (reader.Read())
			result.Add(reader.GetString(1));

		return new HashSet<string>(result);
	}

	protected void EnsureColumn(HashSet<string> columnNames, IDbTransaction transaction, string tableName, string columnName, string type)
	{
		if (columnNames.Contains(columnName))
			return;

		transaction.Connection.Execute($"ALTER TABLE {QuoteIdentifier(tableName)} ADD COLUMN {QuoteIdentifier(columnName)} {type}", transaction: transaction);
		// Recording the new name keeps a later EnsureColumn call on the same set from adding it
		// twice.
		columnNames.Add(columnName);
	}

	private static string QuoteIdentifier(string identifier)
	{
		// Wraps the name in double quotes and doubles any quote inside it, so a"b becomes "a""b".
		return "\"" + (identifier ?? string.Empty).Replace("\"", "\"\"") + "\"";
	}
}
