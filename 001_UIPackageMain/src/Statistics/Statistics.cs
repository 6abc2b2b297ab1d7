namespace Statistics
{
	/// <summary>
	/// Progress counter for one building setting: times placed and whether it has been met.
	/// </summary>
	public struct Statistics_PerBuilding
	{
		public int count_placed;
		public bool hasMet;
	}

	/// <summary>
	/// Statistics for one tile group setting; nothing is recorded for tile groups yet.
	/// </summary>
	public struct Statistics_PerTileGroup
	{
	}
	
	public struct Statistics_PerEquipment
	{
		public bool unlock;
		public bool hasMet;
	}
	
	/// <summary>
	/// Kill and spawn counts are kept apart, so kills never depend on how many were spawned.
	/// </summary>
	public struct Statistics_PerMonster
	{
		public int count_kill;
		public int count_spawned;
		public bool hasMet;
	}
	
	public struct Statistics_PerSystemPlugin
	{
		public bool unlock;
		public bool hasMet;
	}
	
}
