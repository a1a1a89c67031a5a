/*
 * Slides a UI item leftward every frame, scaled by the static speedUP that all items share.
 */
using UnityEngine;
using UnityEngine.UI;

public class casinoItem : MonoBehaviour
{
    public Image rewardItem;
    public string WhatItThis;
    public float speed;
    public float startSpeed;

    public static float speedUP = 10;

    RectTransform casinoItemTranform;
    // Use this for initialization
    void Start()
    {
        casinoItemTranform = transform as RectTransform;
    }

    // Update is called once per frame
    void Update()
    {
        var targetPosition = new Vector2(casinoItemTranform.anchoredPosition.x - 100.0f, casinoItemTranform.anchoredPosition.y);
        // Lerping toward a point 100 units left moves exactly 100·t, so speed 1 with speedUP 10
        // covers 1000 units per second.
        var MoveSPD = Vector2.LerpUnclamped(casinoItemTranform.anchoredPosition, targetPosition, speed * speedUP * Time.deltaTime);
        casinoItemTranform.anchoredPosition = MoveSPD;
    }
}
