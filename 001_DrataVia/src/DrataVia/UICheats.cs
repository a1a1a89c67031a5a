/*
 * Cheat panel UI that holds inspector-assigned references to ten buttons: currency, woods,
 * premium, all ships, reset, test, result and tutorial restart. It derives from BaseUI and
 * overrides the OnSpawn hook.
 */
using DrataVia;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
public class UICheats : BaseUI
{
    [SerializeField] private Button addSilver;
    	
    [SerializeField] private Button addGold;
    	
    [SerializeField] private Button addPoint;
    	
    [SerializeField] private Button addWoods;
    	
    [SerializeField] private Button premium;
    	
    [SerializeField] private Button allShips;
    	
    [SerializeField] private Button reset;
    	
    [SerializeField] private Button test;
    
    [SerializeField] private Button result;
    	
    [SerializeField] private Button restartTutor;
    
    protected override void OnSpawn()
    {
    }
}
}
