/*
 * Prices a currency exchange from a tiered price table and checks whether the player can pay.
 * GetSourceValue finds the table entries around the requested amount, interpolates the cost
 * linearly and rounds it down. Check compares that cost with the player's balance in the source
 * currency.
 */
using Warship.Rest.Contracts.Responses.Exchanges;
using System;
using UnityEngine;
using System.Linq;

namespace DrataVia
{
    public static class ExchangeResponseExtension
    {
                
        public static bool Check(this ExchangeResponse response, int targetValue)
        {
            int sourceValue  = response.GetSourceValue(targetValue);
                        
            // The balance key is money/ plus the lowercased SourcePrice name.
            return App.Backend.PlayerData.Read<int>("money/"+response.SourcePrice.ToString().ToLower())>=sourceValue;
        }



    public static int GetSourceValue(this ExchangeResponse response, int targetValue)
    {
        float silverCeil;
        float priceCeil = 0;

        float silverFloor = 0;
        float priceFloor = 0;

        // If the target is at or below the first entry's Value, silverCeil stays 0 and the cost
        // scales from zero: with a first entry of {100, 10}, a target of 50 gives 50 * 10 / 100 =
        // 5.
        if (targetValue > response.Prices.First().Value)
        {
            // Upper tier: the first entry whose Value reaches the target, or the last entry.
            var filteredResponse = response.Prices.Where(x => x.Value >= targetValue).DefaultIfEmpty(response.Prices.Last()).First();

            silverCeil = filteredResponse.Value;
            priceCeil = filteredResponse.Price;
        }
        else
        {
            silverCeil = 0;
        }


        if (silverCeil == 0)
        {
            var filteredResponse = response.Prices.First();

            silverFloor = filteredResponse.Value;
            priceFloor = filteredResponse.Price;
        }
        else if (targetValue <= response.Prices.Last().Value)
        {

            // With entries {100,10} and {200,18}, a target of 150 gives 10 + 50 * 8 / 100 = 14.
            // Above the last Value the floor stays 0, so 400 gives 400 * 18 / 200 = 36.
            var filteredResponse = response.Prices.Last(x => x.Value < silverCeil);

            silverFloor = filteredResponse.Value;
            priceFloor = filteredResponse.Price;
        }

        float t = ((targetValue - silverFloor) * (priceCeil - priceFloor) / (silverCeil - silverFloor) + priceFloor);

        return Mathf.FloorToInt(t);
    }
    }
}
