/*
 * Drives the game's arithmetic rules and its touch and mouse input through xUnit facts built on
 * the example's Host. Most facts start a game with Play.Game so that Game.Instance.Main exists.
 * They then feed hexagon cells into the grid's formula, call SumCompleted, or advance time with
 * host.Wait and host.Frame. The Cell helper relies on that shared game instance. The input facts
 * set static Input fields before each frame or CheckForInput call, so the order of assignments and
 * frames decides what each assertion sees.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static CGrid._HexagonValue;

public class GameRulesTests
{
    [Fact]
    public void SumFoldsLeftToRightAndAnEmptyListKeepsTheLastAnswer()
    {
        new Host();
        CCalculateSum sum = new CCalculateSum();

        // Operators apply strictly left to right with no precedence: (2+3)*4 gives 20, not 14, and
        // the sum's formula string writes multiplication as "*".
        sum.CalculateSum(new List<int> { 2, 3, 4 }, new List<CGrid._HexagonValue> { Addition, Multiplication });
        Assert.Equal(20, sum.Answer);
        Assert.Equal("2+3*4", sum.Formula);

        // After 9-4, the cast operator value 4 ends the fold: the answer is 5, the formula stops
        // at "9-4", and the trailing 7 is dropped.
        sum.CalculateSum(new List<int> { 9, 4, 7 }, new List<CGrid._HexagonValue> { Subtraction, (CGrid._HexagonValue)4 });
        Assert.Equal(5, sum.Answer);
        Assert.Equal("9-4", sum.Formula);

        // Empty number and operator lists leave Answer at the previous 5 rather than resetting it.
        sum.CalculateSum(new List<int>(), new List<CGrid._HexagonValue>());
        Assert.Equal(5, sum.Answer);
    }

    /// <summary>
    /// Builds a cell on the main quad batch, so a game must already be running. Number cells go
    /// through SetValue, while operator cells use SetSymbol and ignore the value, which callers
    /// pass as -1.
    /// </summary>
    static CHexagon Cell(int value, CGrid._HexagonValue symbol = None)
    {
        CHexagon cell = new CHexagon();
        cell.Initialise(Game.Instance.Main.QuadBatch);
        if (symbol == None)
            cell.SetValue(value, true);
        else
            cell.SetSymbol(symbol, true);
        return cell;
    }

    [Fact]
    public void FormulaRunsLeftToRightUndoesAndScores()
    {
        Play.Game(Play.EasyX, Play.EasyY);
        CGrid grid = Game.Instance.Main.Grid;
        // Folds 999+1 so the main sum's answer is 1000, a value that none of the formulas below
        // reach.
        Game.Instance.Main.Sum.CalculateSum(new List<int> { 999, 1 }, new List<CGrid._HexagonValue> { Addition });
        CHexagon two = Cell(2), three = Cell(3), four = Cell(4), plus = Cell(-1, Addition), times = Cell(-1, Multiplication);

        // The final repeat of two arrives while a number is already last, and the formula stays
        // "2+3X4", so that entry is not taken.
        foreach (CHexagon cell in new[] { two, plus, three, times, four, two })
            grid.UpdateFormula(cell, true, true);
        // The grid shows multiplication as "X", unlike the sum's "*", and reaches 20 by the same
        // left-to-right fold.
        Assert.Equal("2+3X4", grid.Formula);
        Assert.Equal(20, grid.CalculatedValue);

        // Removing the 4 leaves a dangling operator, so the value falls back to 5 from the
        // completed 2+3 and the grid waits for a number again.
        grid.RemoveItemFromFormula();
        Assert.Equal("2+3X", grid.Formula);
        Assert.Equal(5, grid.CalculatedValue);
        Assert.Equal(CGrid._FormulaState.AwaitingNumber, grid.FormulaState);
        // Removing the X leaves "2+3", which ends on a number, so the next expected entry is a
        // symbol.
        grid.RemoveItemFromFormula();
        Assert.Equal(CGrid._FormulaState.AwaitingSymbol, grid.FormulaState);

        // Scoring the formula "2+3" with value 5 is expected to raise the by-reference score from
        // 0 to 225.
        int score = 0;
        grid.CalculateScore(ref score);
        Assert.Equal(225, score);

        // Three more removals take away 3, + and 2; the emptied formula reads as a single space
        // and the grid is back to awaiting a number.
        grid.RemoveItemFromFormula();
        grid.RemoveItemFromFormula();
        grid.RemoveItemFromFormula();
        Assert.Equal(" ", grid.Formula);
        Assert.Equal(CGrid._FormulaState.AwaitingNumber, grid.FormulaState);
    }

    [Fact]
    public void ASumIsSolvedOnlyWithASecondNumber()
    {
        Play.Game(Play.EasyX, Play.EasyY);
        CGrid grid = Game.Instance.Main.Grid;
        // One number and no operators makes the target answer 5.
        Game.Instance.Main.Sum.CalculateSum(new List<int> { 5 }, new List<CGrid._HexagonValue>());
        CHexagon five = Cell(5), times = Cell(-1, Multiplication), one = Cell(1);

        // After 5 and X the state is still Playing, although 5 alone already equals the target.
        // Adding the 1 completes 5X1 = 5 and switches the state to CompletedSum.
        grid.UpdateFormula(five, true, true);
        grid.UpdateFormula(times, true, true);
        Assert.Equal(Game_Main._State.Playing, Game.Instance.Main.State);
        grid.UpdateFormula(one, true, true);
        Assert.Equal(Game_Main._State.CompletedSum, Game.Instance.Main.State);
    }

    [Fact]
    public void SolvingAddsTimeUpToThirtySeconds()
    {
        // Time from completion adds up across the waits: 0.2 plus 29.5 s still leaves the game
        // Playing, while a further 0.9 s, 30.6 s in all, moves it out of Playing.
        Host host = Play.Game(Play.EasyX, Play.EasyY);
        Game.Instance.Main.SumCompleted();
        host.Wait(0.2f);
        host.Wait(29.5f);
        Assert.Equal(Game_Main._State.Playing, Game.Instance.Main.State);
        host.Wait(0.9f);
        Assert.NotEqual(Game_Main._State.Playing, Game.Instance.Main.State);
    }

    [Fact]
    public void RoundsStopAtNineAndLateRoundsDrawOnlyTheThreeOperators()
    {
        // Eleven completions on the hard grid, each followed by 0.2 s, leave Round capped at 9
        // with play continuing, and no grid cell shows the text "00".
        Host host = Play.Game(Play.HardX, Play.HardY);
        for (int i = 0; i < 11; i++)
        {
            Game.Instance.Main.SumCompleted();
            host.Wait(0.2f);
        }
        Assert.Equal(9, Game.Instance.Main.Round);
        Assert.Equal(Game_Main._State.Playing, Game.Instance.Main.State);
        Assert.DoesNotContain(Play.Cells(host), c => c.Text == "00");
    }

    [Fact]
    public void ControllerReportsEachStateEdgeForOneFrame()
    {
        Host host = new Host();
        CGame_Controller controller = CGame_Controller.Instance;

        // Holding the button at (10, 20) for one frame takes touch 0 from Pressing to Swiping
        // within that frame, and it is reported as the first and only touch.
        Input.mousePosition = new Vector3(10, 20, 0);
        Input.mouseButtonHeld = true;
        host.Frame();
        Assert.Equal(CGame_Controller._STATE.Pressing, controller.Touch.m_PrevState);
        Assert.Equal(CGame_Controller._STATE.Swiping, controller.Touch.m_State);
        Assert.Same(controller.TouchData(0), controller.GetFirstTouch());
        Assert.Equal(1, controller.HowManyTouches());
        Vector2 position = Vector2.zero;
        controller.Touch.Position(ref position);
        Assert.Equal(new Vector2(10, 20), position);

        // A second held frame moves Swiping into the previous state.
        host.Frame();
        Assert.Equal(CGame_Controller._STATE.Swiping, controller.Touch.m_PrevState);

        // Releasing clears Touch, and slot 0 keeps Released as its previous state for one frame
        // before settling on None with no touches counted.
        Input.mouseButtonHeld = false;
        Input.mouseButtonUp = true;
        host.Frame();
        Assert.Null(controller.Touch);
        Assert.Equal(CGame_Controller._STATE.Released, controller.TouchData(0).m_PrevState);
        Assert.Equal(CGame_Controller._STATE.None, controller.TouchData(0).m_State);
        host.Frame();
        Assert.Equal(CGame_Controller._STATE.None, controller.TouchData(0).m_PrevState);
        Assert.Equal(0, controller.HowManyTouches());
        Assert.False(controller.HaveWeAnyTouches());
    }

    [Fact]
    public void TouchHandlersFollowEachFingerAndMouseInputFlagsAMissingHandler()
    {
        PlayerLoop.Reset();
        // A fresh controller and a ten-slot list are wired to TouchInput by hand, so finger id 2
        // lands in slot 2, and id 12 in the first batch falls outside the list without failing the
        // call.
        CGame_Controller controller = new CGame_Controller();
        ArrayList touches = new ArrayList();
        for (int i = 0; i < 10; i++)
            touches.Add(new CGame_Controller.CTouch());
        TouchInput input = new TouchInput();
        input.pressDelegate += controller.Pressing;
        input.pressWithDirectionDelegate += controller.PressingWithDirection;
        input.releasedDelegate += controller.Released;
        CGame_Controller.CTouch check = null;
        CGame_Controller.CTouch finger = (CGame_Controller.CTouch)touches[2];

        Input.touches = new[] { new Touch { fingerId = 2, phase = TouchPhase.Began, position = new Vector2(5, 6) },
                                new Touch { fingerId = 12, phase = TouchPhase.Began } };
        input.CheckForInput(ref check, ref touches, true);
        Assert.Equal(CGame_Controller._STATE.Pressing, finger.m_State);
        Assert.Equal(5f, finger.m_vPosition.x);

        // A move switches finger 2 to Swiping and stores the move delta as its direction; calling
        // PressingWithDirection again keeps it Swiping.
        Input.touches = new[] { new Touch { fingerId = 2, phase = TouchPhase.Moved, position = new Vector2(8, 6), deltaPosition = new Vector2(3, 0) } };
        input.CheckForInput(ref check, ref touches, true);
        Assert.Equal(CGame_Controller._STATE.Swiping, finger.m_State);
        Assert.Equal(new Vector2(3, 0), finger.m_vDirection);
        controller.PressingWithDirection(ref finger, new Vector2(3, 0), 8, 6);
        Assert.Equal(CGame_Controller._STATE.Swiping, finger.m_State);

        // A second Began on a finger that is already down keeps the position from the move, 8,
        // instead of taking 50.
        Input.touches = new[] { new Touch { fingerId = 2, phase = TouchPhase.Began, position = new Vector2(50, 60) } };
        input.CheckForInput(ref check, ref touches, true);
        Assert.Equal(8f, finger.m_vPosition.x);

        // Ending the touch marks it Released and copies its tap count of 2.
        Input.touches = new[] { new Touch { fingerId = 2, phase = TouchPhase.Ended, tapCount = 2 } };
        input.CheckForInput(ref check, ref touches, true);
        Assert.Equal(CGame_Controller._STATE.Released, finger.m_State);
        Assert.Equal(2, finger.m_iTapCount);

        // MouseInput has no delegates subscribed, so a held button flags an error on slot 0 and
        // returns that slot through check.
        Input.mouseButtonHeld = true;
        new MouseInput().CheckForInput(ref check, ref touches, true);
        Assert.True(((CGame_Controller.CTouch)touches[0]).m_bError);
        Assert.Same(touches[0], check);
        PlayerLoop.Reset();
    }
}
