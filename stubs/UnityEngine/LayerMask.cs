// Stand-in for the Unity engine: LayerMask and the project's one layer table (built-in layers plus the game's, from 8 up).
namespace UnityEngine
{
	public struct LayerMask
	{
		// Index = layer number. Unity's built-ins keep their slots; the game's layers follow from 8.
		static readonly string[] layerNames =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Players", "RespawningPlayers", "Balls", "Platforms", "Background", "Ladders", "Zones", "Triggers",
			"FX", "Hooks", "DontCollidePlayers", "Switches", "Magnets", "", "", "",
			"", "", "", "", "", "", "", ""
		};

		/// <summary>Layer index of the name, or -1 when no layer has that name.</summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			for (int i = 0; i < layerNames.Length; i++)
			{
				if (layerNames[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>Bit mask of the named layers; unknown names add nothing.</summary>
		public static int GetMask(params string[] layerNames)
		{
			int result = 0;
			if (layerNames == null)
			{
				return 0;
			}
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer >= 0)
				{
					result |= 1 << layer;
				}
			}
			return result;
		}
	}
}
