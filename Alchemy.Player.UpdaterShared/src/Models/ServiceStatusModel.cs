/*
 * Service status snapshot; Status defaults to "Running" and Version may be null.
 */
using System;

namespace Alchemy.Player.UpdaterShared.Models;

public class ServiceStatusModel
{
	public string Status { get; set; } = "Running";
	public DateTime UtcTimestamp { get; set; }
	public string? Version { get; set; }
}
