/*
 * Opens the chip puzzle through NPC 8's story, taps chips by their object path, and reads or
 * writes PanelPuzzle's private fields by reflection. The tests check falling columns, scoring, the
 * end result and bombs. Pair finds a tap that will break a group. AssertColumnsFallAndClose checks
 * the grid after each tap.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PuzzleTests
{
    const string P = "Canvas/PanelPuzzle";
    static PanelPuzzle Puzzle { get { return Game.Get<PanelPuzzle>(P); } }
    /// <summary>
    /// chipArray is indexed [y, x] over a 6×6 grid. Row 0 is the bottom, where every column must
    /// start.
    /// </summary>
    static GameObject[,] Chips { get { return (GameObject[,])Game.Field(Puzzle, "chipArray"); } }
    static float Playtime { get { return (float)Game.Field(Puzzle, "playtime"); } }

    /// <summary>
    /// Writes a private instance field. A wrong name makes GetField return null, and SetValue then
    /// throws.
    /// </summary>
    static void Set(string field, object value)
    {
        typeof(PanelPuzzle).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Puzzle, value);
    }

    /// <summary>
    /// Opens the puzzle through gamy's story, paying 8 exps.
    /// </summary>
    static void Open(int seed)
    {
        // Sets exps to exactly 8, the puzzle's price when entered with the story's No answer.
        // Seeding after the puzzle opens fixes its chip layout.
        Game.StartPlaying();
        UserData.exps = "8".Encrypt();
        Global.Instance.CallBattle(1, 8);
        Game.Do("wait 2.5", "click Canvas/PanelBattle/talk OnClickNo", "seed " + seed, "wait 1");
    }

    static int Count()
    {
        int n = 0;
        foreach (GameObject go in Chips) if (go != null) n++;
        return n;
    }

    /// <summary>
    /// Chip objects are named blocks/{x}x{y}/0. For example, Tap(3, 0) clicks blocks/3x0/0.
    /// </summary>
    internal static void Tap(int x, int y) { Game.Do("click " + P + "/blocks/" + x + "x" + y + "/0 OnClick"); }

    /// <summary>
    /// A chip with a neighbour of its type, as x, y.
    /// </summary>
    internal static int[] Pair()
    {
        // Scans rows from the bottom, left to right, and checks only the right and upper
        // neighbour. It returns the first chip found, or null when no group remains.
        GameObject[,] c = Chips;
        for (int y = 0; y < 6; y++)
            for (int x = 0; x < 6; x++)
            {
                if (c[y, x] == null) continue;
                int t = c[y, x].GetComponent<Chip>().m_type;
                if ((x < 5 && c[y, x + 1] != null && c[y, x + 1].GetComponent<Chip>().m_type == t) || (y < 5 && c[y + 1, x] != null && c[y + 1, x].GetComponent<Chip>().m_type == t))
                    return new[] { x, y };
            }
        return null;
    }

    /// <summary>
    /// Checks three things for each column: it has a chip at row 0, so empty columns have closed
    /// up; no chip floats over a gap; and every chip's own x matches its column.
    /// </summary>
    static void AssertColumnsFallAndClose()
    {
        GameObject[,] c = Chips;
        for (int x = 0; x < 6; x++)
        {
            Assert.NotNull(c[0, x]);
            for (int y = 1; y < 6; y++) Assert.True(c[y, x] == null || c[y - 1, x] != null);
            for (int y = 0; y < 6; y++) if (c[y, x] != null) Assert.Equal(x, c[y, x].GetComponent<Chip>().x);
        }
    }

    [Fact]
    public void GroupsBreakColumnsFallAndCloseUpAndTimeUpGivesTheResult()
    {
        Open(4);
        Assert.Equal(36, Count());
        int[] p = Pair();
        int type = Chips[p[1], p[0]].GetComponent<Chip>().m_type;
        float time = Playtime;
        // A successful tap adds to playtime.
        Tap(p[0], p[1]);
        Assert.True(Playtime > time);
        Game.Wait(1);
        Assert.True(Count() < 36);
        Assert.NotEqual("0", Game.Get<Text>(P + "/score").text);
        AssertColumnsFallAndClose();

        // Keeps tapping groups, at most 40 times, until none is left, checking the grid after each
        // fall.
        for (int i = 0; i < 40 && Pair() != null; i++)
        {
            p = Pair();
            Tap(p[0], p[1]);
            Game.Wait(0.6f);
            AssertColumnsFallAndClose();
        }
        Assert.True((int)Game.Field(Puzzle, "level") > 0);

        int score = int.Parse(Game.Get<Text>(P + "/score").text);
        // Waiting 35 seconds ends the round. The reward is max(1, score / 5000) exps: a score of
        // 12000 gives 2, and 3000 gives 1. Open spent all 8 exps, so exps equals the reward.
        Game.Wait(35);
        Assert.NotNull(Game.Find(P + "/result"));
        Assert.Equal(score, UserData.GetBestScore());
        Assert.Equal(score, Social.boards[GPGSIds.leaderboard_puzzle]);
        Assert.Equal(System.Math.Max(1, score / 5000), UserData.exps.GetInt());
    }

    [Fact]
    public void TenBrokenChipsGiveABombWhoseStrengthIsItsCharges()
    {
        Open(5);
        // Setting chip_break to 9 means the next break passes ten broken chips and earns a bomb
        // with 1 to 3 charges.
        Set("chip_break", 9);
        int[] p = Pair();
        Tap(p[0], p[1]);
        Assert.InRange((int)Game.Field(Puzzle, "bomb_count"), 1, 3);
        Assert.NotNull(Game.Find(P + "/bomb"));
        Assert.NotNull(Game.Find(P + "/bombLevel0"));
        Game.Wait(1);
        // Bomb strength is set by hand: one charge removes only the tapped chip, two remove the
        // whole bottom row.
        Set("bomb_count", 1);

        Game.Do("click " + P + " OnClickBomb");
        Assert.True(Game.Get<AniSprites>(P + "/bomb").enabled);
        int before = Count();
        Tap(3, 0);
        Game.Wait(0.2f);
        Assert.Equal(before - 1, Count());
        Game.Wait(1);

        Set("bomb_count", 2);
        Game.Do("click " + P + " OnClickBomb");
        before = Count();
        int row = 0;
        for (int x = 0; x < 6; x++) if (Chips[0, x] != null) row++;
        Tap(3, 0);
        Game.Wait(0.2f);
        Assert.Equal(before - row, Count());
        // Using the bomb spends all charges and removes the bomb object.
        Assert.Equal(0, (int)Game.Field(Puzzle, "bomb_count"));
        Assert.Null(Game.Find(P + "/bomb"));
    }
}
