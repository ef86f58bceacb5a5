// Stand-in for the game portal's statistics API, which the game reports its scores to. It answers as it does when
// the game runs on the portal, and writes each submitted statistic to the log.
using UnityEngine;

public static class KongregateAPI
{
    public static bool APILoaded() { return true; }

    public static void SubmitData(string statistic, int value)
    {
        Debug.Log("KongregateAPI.SubmitData: " + statistic + " = " + value);
    }
}
