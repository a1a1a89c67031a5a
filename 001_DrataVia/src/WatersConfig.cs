using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WaterData
{
	[SerializeField]
	public string mapName = string.Empty;

	[SerializeField]
	public string materialName = string.Empty;
}

public class WatersConfig: ScriptableObject
{
	[SerializeField]
	private List<WaterData> _data = new List<WaterData>();
	private Dictionary<string, WaterData> _dicData = new Dictionary<string, WaterData>();

	/// <summary>
	/// Получение данных по названию регионов
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="mapName">Map name.</param>
	public WaterData GetData(string mapName)
	{
		// Built lazily on first lookup; an empty _data rebuilds on every call. An unknown mapName
		// throws KeyNotFoundException.
		if(_dicData.Count == 0)
		{
			Initialize();
		}

		return _dicData[mapName];

	}

	/// <summary>
	/// Парсим лист в словарь
	/// </summary>
	private void Initialize()
	{
		for(int i = 0; i < _data.Count; i++)
		{
			WaterData data = _data[i];
			// A duplicate mapName makes Add throw ArgumentException.
			_dicData.Add(data.mapName, _data[i]);
		}
	}
}
