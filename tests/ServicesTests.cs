/*
 * Exercises the runtime services: audio playback and cleanup, stored player preferences, word-list
 * selection and the advertising listener. The audio, list and advertising facts create a Host
 * first, and audio cleanup is observed by advancing it with Wait. Preferences start from
 * PlayerPrefs.DeleteAll, so the only stored values are the ones this test saves, and a second
 * CPlayerPrefs instance reads what the first saved.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ServicesTests
{
    [Fact]
    public void AudioPlaysAtTheGlobalVolumeAndRemovesFinishedOrTimedOutSounds()
    {
        Host host = new Host();
        CAudio audio = CAudio.Instance;
        audio.GlobalVolume = 0.5f;

        CAudio.CSound button = audio.Add("audio/button", false, true, 0.5f);
        // Each sound's volume is scaled by the global volume: 0.5 × 0.5 gives 0.25.
        Assert.Equal(0.25f, button.Source.volume);
        Assert.True(button.Source.isPlaying);
        CAudio.CSound timed = audio.Add("audio/correct", true, true, 1f);
        timed.TimeOutAndDelete = 0.3f;
        CAudio.CSound held = audio.Add("audio/correct", true, true, 1f);
        // A missing path returns null instead of a sound.
        Assert.Null(audio.Add("audio/missing", false, true, 1f));
        CAudio.CSound later = audio.Add("audio/button", false, false, 1f);

        // After 0.2 s the button sound has been removed while the timed one and the unstarted one
        // remain. After 0.4 s the 0.3 s timeout has removed the timed sound, while held still
        // plays.
        host.Wait(0.2f);
        Assert.True(button.Source == null);
        Assert.False(timed.Source == null);
        Assert.False(later.Source == null);
        host.Wait(0.2f);
        Assert.True(timed.Source == null);
        Assert.True(held.Source.isPlaying);
        // Destroy stops a sound that would otherwise keep playing.
        audio.Destroy(held);
        Assert.False(held.Source.isPlaying);
    }

    [Fact]
    public void PlayerPrefsMatchLabelsSetOnlyStringsAndPreferStoredValues()
    {
        PlayerLoop.Reset();
        PlayerPrefs.DeleteAll();
        CPlayerPrefs prefs = new CPlayerPrefs();
        prefs.AddValue("SoundVolume", CPlayerPrefs._Type.eString, "5");
        prefs.AddValue("Sound", CPlayerPrefs._Type.eString, "on");
        // Labels match regardless of case and by containment, and the first one added wins:
        // "sound" finds SoundVolume's 5 before the later Sound entry.
        Assert.Equal("5", prefs.GetValue("sound").Value);
        Assert.Null(prefs.GetValue("Music"));

        // Setting with eInt on a string entry changes nothing; with eString, "Volume" reaches
        // SoundVolume and writes 9.
        prefs.SetValue("Volume", CPlayerPrefs._Type.eInt, "9");
        Assert.Equal("5", prefs.GetValue("SoundVolume").Value);
        prefs.SetValue("Volume", CPlayerPrefs._Type.eString, "9");
        Assert.Equal("9", prefs.GetValue("SoundVolume").Value);
        prefs.Save();

        // A new instance adding the same label with default "1" takes the saved 9 instead, and
        // Delete removes the stored key.
        CPlayerPrefs later = new CPlayerPrefs();
        later.AddValue("SoundVolume", CPlayerPrefs._Type.eString, "1");
        Assert.Equal("9", later.GetValue("SoundVolume").Value);
        later.Delete();
        Assert.False(PlayerPrefs.HasKey("SoundVolume"));
    }

    [Fact]
    public void WordListsLoadAndHandOutUnusedListsWordsAndIgnoredCategories()
    {
        new Host();
        CListManager lists = new CListManager();
        lists.Initialise();

        // Lookup ignores case but needs the whole header, so "Fru" finds nothing.
        Assert.Equal(new[] { "apple", "pear", "plum" }, lists.GetSpecificList("FRUIT").Words);
        Assert.Null(lists.GetSpecificList("Fru"));

        HashSet<string> seen = new HashSet<string>();
        // Three calls with true hand out each of the three lists once and mark them used.
        for (int i = 0; i < 3; i++)
            seen.Add(lists.GetRandomUnusedList(true).Header);
        Assert.Equal(new HashSet<string> { "Animals", "Colours", "Fruit" }, seen);
        Assert.True(lists.HasListBeenUsed("Animals"));
        // Once all lists are used, a further request starts over, leaving only the list just
        // returned marked.
        string again = lists.GetRandomUnusedList(true).Header;
        Assert.Single(new[] { "Animals", "Colours", "Fruit" }, h => lists.HasListBeenUsed(h));
        Assert.True(lists.HasListBeenUsed(again));

        // Fetching Animals makes it the current list, so the two chosen words are distinct Animals
        // words.
        lists.GetSpecificList("Animals");
        lists.CreateWordList(2);
        Assert.Equal(2, new HashSet<string>(lists.ChosenWordsFromList).Count);
        Assert.Contains(lists.GetRandomWordFromList(), new[] { "cat", "dog", "horse" });

        // With Fruit ignored, blue is the only four-letter word left. No word has seven letters,
        // so that request gives an empty string.
        CListManager.CList noFruit = new CListManager.CList { Header = "Quiz", CategoriesToIgnore = { "Fruit" } };
        Assert.True(lists.IsCategoryInIgnoreList(noFruit, lists.GetSpecificList("fruit")));
        Assert.Equal("blue", lists.GetRandomWord(4, noFruit));
        Assert.Equal(string.Empty, lists.GetRandomWord(7));

        // Asked from Colours, twenty five-letter draws all give horse, so apple in Fruit is never
        // picked.
        void OnlyOtherUnignoredWords(CListManager.CList colours)
        {
            for (int i = 0; i < 20; i++)
                Assert.Equal("horse", lists.GetRandomWord(5, colours));
        }
        OnlyOtherUnignoredWords(lists.GetSpecificList("Colours"));
        // After ResetListData, a Colours list returned by GetRandomUnusedList still gives only
        // horse.
        lists.ResetListData();
        lists.GetSpecificList("Fruit");
        CListManager.CList chosen;
        do
            chosen = lists.GetRandomUnusedList(false);
        while (chosen.Header != "Colours");
        OnlyOtherUnignoredWords(chosen);
    }

    [Fact]
    public void AdvertisingShowsHidesAndItsListenerCallbacksLog()
    {
        new Host();
        CAdvertising ads = CAdvertising.Instance;
        IRevMobListener listener = ads;
        // AdDisplayed sets the received flag; Hide sets m_Hidden and clears that flag; Show clears
        // m_Hidden again.
        listener.AdDisplayed("banner");
        Assert.True(ads.DidWeReceiveAdd);
        ads.Hide();
        Assert.True(ads.m_Hidden);
        Assert.False(ads.DidWeReceiveAdd);
        ads.Show();
        Assert.False(ads.m_Hidden);

        // Play.Log captures console output, which the listener callbacks write with a ">>>"
        // prefix.
        string log = Play.Log(() =>
        {
            listener.AdDidReceive("banner");
            listener.UserClickedInTheAd("video");
        });
        Assert.Contains(">>> AdDidReceive", log);
        Assert.Contains(">>> AdClicked: video", log);
    }
}
