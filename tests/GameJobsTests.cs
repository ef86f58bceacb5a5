using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using fenrolio;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameJobsTests
{
    [Fact]
    public void StartShowsTheTitleAfterTheCameraFit()
    {
        Host host = Play.AtTitle();

        // Before any round, the score row shows eight zeros and the target row four.
        Assert.Equal(Game._STATE.TitleScreen, Game.Instance.State);
        Assert.Equal(512f, Game.Instance.ActualSize);
        Assert.Contains("batch QuadBatch_Title", host.Show());
        Assert.Equal("00000000", Play.Text(host, Play.ScoreY));
        Assert.Equal("0000", Play.Text(host, Play.TargetY));
    }

    [Fact]
    public void TappingALevelStartsTheGameAtThatLevel()
    {
        Host host = Play.Game(Play.MediumX, Play.MediumY);

        Assert.Equal(Game._GameLevel.Medium, Game.Instance.GameLevel);
        Assert.Equal(Game._STATE.MainGame, Game.Instance.State);
        Assert.Equal(Game_Main._State.Playing, Game.Instance.Main.State);
        Assert.Contains("batch QuadBatch_Main", host.Show());
    }

    [Fact]
    public void HelpOpensSlidesToAPageAndGoesBackToTheTitle()
    {
        Host host = Play.AtTitle();
        // This tap opens help, which hides the advert until the player returns to the title.
        host.Click(537, 710);
        Assert.Equal(Game_Title._State.HelpScreen, Game.Instance.Title.State);
        Assert.True(CAdvertising.Instance.m_Hidden);

        host.Wait(2);
        UIQuadObject pageThreeButton = UIQuadBatcher.Instance.Get("HelpPage_buttons").Quads[3];
        Assert.Equal(1f, pageThreeButton.GlobalScale);
        // Tapping the page-three button changes its scale at once. After 1.1 seconds of sliding,
        // page 3 sits at x 384, checked to one decimal place.
        host.Click(454, 970);
        Assert.NotEqual(1f, pageThreeButton.GlobalScale);
        host.Wait(1.1f);
        Assert.Equal(384f, UIQuadBatcher.Instance.Get("HelpPage_3").Quads[0].Position.x, 1);

        // The sound list is private, so it is read by reflection to check that the back tap plays
        // exactly one sound.
        var sounds = (System.Collections.ICollection)typeof(CAudio).GetField("m_Sounds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CAudio.Instance);
        int playing = sounds.Count;
        host.Click(90, 970);
        Assert.Equal(playing + 1, sounds.Count);
        Assert.Equal(Game_Title._State.TitleScreen, Game.Instance.Title.State);
        Assert.False(CAdvertising.Instance.m_Hidden);
        host.Wait(1);
        Assert.DoesNotContain("Help_Darken", host.Show());
    }

    [Fact]
    public void ARoundShowsItsTargetAndTapsBuildTheFormula()
    {
        Host host = Play.Game(Play.EasyX, Play.EasyY);
        int answer = Game.Instance.Main.Sum.Answer;
        Assert.InRange(answer, 1, 4999);
        Assert.Equal(answer.ToString(), Play.Text(host, Play.TargetY));

        var cells = Play.Cells(host);
        var plus = cells.First(c => c.Text == "+");
        var numbers = cells.Where(c => char.IsDigit(c.Text[0])).ToList();
        // The pair is chosen so that its sum misses the answer, and the round stays open while the
        // formula is built.
        var pair = numbers.SelectMany(a => numbers.Where(b => b != a), (a, b) => (a, b))
                          .First(p => int.Parse(p.a.Text) + int.Parse(p.b.Text) != answer);

        host.Click(plus.X, plus.Y);
        // An operator cannot start a formula.
        Assert.Null(Play.Text(host, Play.FormulaY));
        host.Click(pair.a.X, pair.a.Y);
        host.Click(pair.b.X, pair.b.Y);
        // Tapping a second number straight after the first does not extend the formula.
        Assert.Equal(pair.a.Text, Play.Text(host, Play.FormulaY));
        host.Click(plus.X, plus.Y);
        host.Click(pair.b.X, pair.b.Y);
        Assert.Equal(pair.a.Text + "+" + pair.b.Text, Play.Text(host, Play.FormulaY));
        Assert.Equal(int.Parse(pair.a.Text) + int.Parse(pair.b.Text), Game.Instance.Main.Grid.CalculatedValue);

        // This tap removes the last token, leaving "a+".
        host.Click(702, 162);
        Assert.Equal(pair.a.Text + "+", Play.Text(host, Play.FormulaY));
    }

    [Fact]
    public void TappingTheTargetsFormulaSolvesTheSum()
    {
        Host host = Play.Game(Play.EasyX, Play.EasyY);
        var cells = Play.Cells(host);
        int score = 0;
        // The formula is split into numbers and operators, with '*' matched as the grid's 'X'.
        // Each token is tapped on a different cell. The expected score adds 25 per '+', 50 per '-'
        // and 100 for each number or 'X'.
        foreach (Match token in Regex.Matches(Game.Instance.Main.Sum.Formula.Replace('*', 'X'), @"\d+|[-+X]"))
        {
            var cell = cells.First(c => c.Text == token.Value);
            cells.Remove(cell);
            host.Click(cell.X, cell.Y);
            score += token.Value switch { "+" => 25, "-" => 50, _ => 100 };
            if (Game.Instance.Main.State == Game_Main._State.CompletedSum)
                break;
        }
        Assert.Equal(Game_Main._State.CompletedSum, Game.Instance.Main.State);

        // After 0.2 seconds, the next round has begun and the score shows zero-padded to eight
        // digits.
        host.Wait(0.2f);
        Assert.Equal(score.ToString("00000000"), Play.Text(host, Play.ScoreY));
        Assert.Equal(1, Game.Instance.Main.Round);
        Assert.Equal(Game_Main._State.Playing, Game.Instance.Main.State);
        Assert.Equal(Game.Instance.Main.Sum.Answer.ToString(), Play.Text(host, Play.TargetY));
    }

    [Fact]
    public void TimeOutShowsTheScoreSubmitsItAndANewGameStarts()
    {
        Host host = Play.Game(Play.HardX, Play.HardY);
        // Hard allows more than 29 seconds but no more than 31 before the game ends.
        host.Wait(29);
        Assert.Equal(Game_Main._State.Playing, Game.Instance.Main.State);
        host.Wait(2);
        Assert.Equal(Game_Main._State.GameOver, Game.Instance.Main.State);
        Assert.Equal("SCORE:00000000", Play.Text(host, 516));

        // Tapping the game-over screen returns to the title and submits the hard score, which is
        // checked in the captured log.
        string log = Play.Log(() => host.Click(384, 512));
        Assert.Equal(Game._STATE.TitleScreen, Game.Instance.State);
        Assert.Null(Game.Instance.Main);
        Assert.Contains("KongregateAPI.SubmitData: HARD_SCORE = 0", log);

        host.Wait(1.5f);
        host.Click(Play.EasyX, Play.EasyY);
        host.Wait(2);
        Assert.Equal(Game_Main._State.Playing, Game.Instance.Main.State);
        Assert.Equal(0, Game.Instance.Main.Round);
        Assert.Equal(Game.Instance.Main.Sum.Answer.ToString(), Play.Text(host, Play.TargetY));
    }

    [Fact]
    public void OverlaysShowAndQuitSavesThePlayerPrefs()
    {
        Host host = Play.AtTitle();
        Util.Log(this, "overlay line");
        host.Frame();
        Assert.Contains(GUI.Labels, l => l.EndsWith(":overlay line"));
        Assert.Contains(GUI.Labels, l => l.StartsWith("Quads Used And Reserved: 40 / 512"));
        // F1 hides the log overlay.
        host.Key(KeyCode.F1);
        Assert.DoesNotContain(GUI.Labels, l => l.EndsWith(":overlay line"));
        Game.Instance.m_ShowFPS = true;
        host.Frame();
        Assert.Contains("FPS: 50", GUI.Labels);

        PlayerPrefs.DeleteAll();
        // The saved value "Hard" replaces the default "Easy". Quitting writes it to disk, so a
        // fresh host reads "Hard" back even when "Easy" is given as the default.
        Game.Instance.PlayerPrefs.AddValue("Level", CPlayerPrefs._Type.eString, "Easy");
        Game.Instance.PlayerPrefs.SetValue("Level", CPlayerPrefs._Type.eString, "Hard");
        host.Quit();
        Assert.True(Game.Instance.UIMaterial == null);

        new Host();
        CPlayerPrefs prefs = new CPlayerPrefs();
        prefs.AddValue("Level", CPlayerPrefs._Type.eString, "Easy");
        Assert.Equal("Hard", prefs.GetValue("Level").Value);
    }
}
