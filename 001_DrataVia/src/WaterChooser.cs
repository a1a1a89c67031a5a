/*
 * Switches between fancy and simple water. The static GoodWater setter stores the value and
 * toggles both objects on the current instance, leaving exactly one active. Awake registers the
 * instance and applies the saved setting.
 */
using DrataVia;
using UnityEngine;

public class WaterChooser : MonoBehaviour
{
    [SerializeField] private GameObject FancyWater;
    [SerializeField] private GameObject SimpleWater;
    
    private static bool goodWater;
    public static WaterChooser instance;

    public static bool GoodWater
    {
        get => goodWater;
        set
        {
            goodWater = value;
            WaterChanged(goodWater);
        }
    }

    private void Awake()
    {
        instance = this;
        GoodWater = Settings.Inst.GoodWater.Bool;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private static void WaterChanged(bool isGood)
    {
        instance.FancyWater.SetActive(isGood);
        instance.SimpleWater.SetActive(!isGood);
    }


}
