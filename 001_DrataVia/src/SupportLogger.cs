/*
 * Creates one persistent PunSupportLogger object with Photon's SupportLogging attached and copies
 * LogTrafficStats to it.
 */
using System.Diagnostics;
using ExitGames.Client.Photon;

using UnityEngine;
using Debug = UnityEngine.Debug;

public class SupportLogger : MonoBehaviour
{
    public bool LogTrafficStats = true;

    public void Start()
    {
        // The lookup by name stops later instances from creating a second logger.
        if (GameObject.Find("PunSupportLogger") == null)
        {
            GameObject logger = new GameObject("PunSupportLogger");
            DontDestroyOnLoad(logger);
            SupportLogging supportLogger = logger.AddComponent<SupportLogging>();
            supportLogger.LogTrafficStats = this.LogTrafficStats;
        }
    }
}
