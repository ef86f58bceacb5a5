/*
 * Holds inspector settings for ad display and acts as the listener for RevMob ad callbacks. Start
 * registers the component as the static Instance, copies the per-platform ids into the shared
 * appIds dictionary and loads the countdown from m_TimeOut. Update lowers the countdown by the
 * frame time. Each time it runs out, Update resets it and calls Show, provided m_Hidden is false.
 * The callbacks mostly write log lines, except AdDisplayed, which sets the flag that
 * DidWeReceiveAdd reports and Hide clears.
 */
using UnityEngine;
using System.Collections.Generic;

public class CAdvertising :MonoBehaviour, IRevMobListener
{
    //------------------------------------------
    //
    public enum _BannerType
    {
        /// <summary>
        /// The explicit values fix the integer behind each banner kind, and Fullscreen is the
        /// default for m_BannerType.
        /// </summary>
        Fullscreen  =   0,
        Popup       =   1,
        Banner      =   2,
        AdLink      =   3
    }
    //
    private delegate void OnButtonClicked();

    //------------------------------------------
    static private CAdvertising m_Instance = null;

    //
    public bool m_AutoStartSession = true;

    //
    public bool m_Hidden = false;

    //
    public bool m_Testing = true;

    //
    public bool m_TestingWithAds = true;

    //
    public string m_Android_ID = string.Empty;

    //
    public string m_iOS_ID = string.Empty;

    //
    public int m_TimeOut    =   5;

    //
    public int m_BannerHeight   =   55;

    //
    public _BannerType m_BannerType = _BannerType.Fullscreen;

    //------------------------------------------
    float m_TimerCountDown  =   0;

    //------------------------------------------
    //
    static public Dictionary<string, string> appIds = new Dictionary<string, string>() {
            { "Android",    "0"},
            { "IOS",        "0"}
    };

    //------------------------------------------
    //
    public static CAdvertising Instance
    {
        // Returns null until some instance has run Start, and after that the instance whose Start
        // ran last.
        get { return m_Instance; }
    }

    //------------------------------------------
    bool m_DidWeReceiveAdd  =   false;
    //
    public bool DidWeReceiveAdd
    {
        // Only AdDisplayed sets this to true, and only Hide sets it back to false.
        get { return m_DidWeReceiveAdd; }
    }

    //------------------------------------------
    //
    void Start()
    {
        //
        m_Instance = this;

        //
        appIds["Android"] = this.m_Android_ID;
        // appIds is static, so these assignments replace the "0" entries for every user of the
        // dictionary, and the most recent Start decides the values.
        appIds["IOS"] = this.m_iOS_ID;
        
        //
        m_TimerCountDown = m_TimeOut;
    }


    public void GetAnotherFullscreenAd()
    {
    }

    //------------------------------------------
    //
    private void CreateIOSBanner()
    {
    }
    
    //------------------------------------------
    void Update()
    {
        //
        m_TimerCountDown -= Time.deltaTime;

        //
        if (m_TimerCountDown <= 0)
        {
            //
            m_TimerCountDown = m_TimeOut;

            //
            if (!m_Hidden)
            { 
                //
                Show();
            }
        }
    }
    
    //------------------------------------------
    //
    public void Show()
    {
        //
        m_Hidden = false;
    }
    
    //------------------------------------------
    //
    public void Hide()
    {
        //
        m_Hidden = true;
        
        //
        m_DidWeReceiveAdd = false;
    }

    //------------------------------------------
    // RevMob Callbacks ------------------------
    //------------------------------------------
    //
    public void SessionIsStarted(){
        Util.Log(this, ">>> Session Started");
    }
    //
    public void SessionNotStarted(string message) {
        // The message argument is not logged, only the fixed text.
        Util.Log(this, ">>> Session not started");
    }
    //
    public void AdDidReceive(string revMobAdType) {
        //
        Util.Log( this, ">>> AdDidReceive" );
    }
    //
    public void AdDidFail(string revMobAdType) {
        //
        Util.Log(this, ">>> AdDidFail");
    }
    //
    public void AdDisplayed(string revMobAdType) {
        //
        m_DidWeReceiveAdd = true;
    }
    /// <summary>
    /// Logs the ad type string passed to the callback, so clicks can be told apart by kind in the
    /// log.
    /// </summary>
    public void UserClickedInTheAd(string revMobAdType) {
        //
        Util.Log(this, ">>> AdClicked: " + revMobAdType);
    }
    public void UserClosedTheAd(string revMobAdType) {
        //
        Util.Log(this, ">>> AdClosed: " + revMobAdType);
    }
    //
    public void InstallDidReceive(string message) {
    }
    //
    public void InstallDidFail(string message) {
    }
}
