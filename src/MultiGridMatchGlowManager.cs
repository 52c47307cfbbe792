/*
 * Finds runs of three or more input numbers that line up in any of six 5×5 number grids and makes
 * the matching number images blink. Start parses the grid strings once, so
 * CheckInputAgainstAllGrids relies on that parse having run. Each match starts a looping sprite
 * swap coroutine per target image, tracked in a set so an image gets at most one. DisableAllGlows
 * stops those coroutines, empties the set and restores the default sprite.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Bingo;

public class MultiGridMatchGlowManager : MonoBehaviour
{
    [Header("6 Grids (each must be 25 comma-separated numbers)")]
    public string[] gridStrings = new string[6];

    [Header("Input string (e.g., 5-1-9-3)")]
    public string inputString;

    [Header("Sprite to show normally")]
    public Sprite defaultSprite;

    [Header("Sprite to show for glow effect")]
    public Sprite glowSprite;

    /// <summary>
    /// A null entry marks a grid whose string did not hold exactly 25 numbers; the check skips it.
    /// </summary>
    private int[][,] grids = new int[6][,];
    private HashSet<GameObject> m_Glowing = new HashSet<GameObject>();

    private void Start()
    {
        ParseGrids();
    }

    private void ParseGrids()
    {
        for (int i = 0; i < 6; i++)
        {
            // Empty or non-numeric entries are dropped, so a trailing comma is harmless and any
            // other bad entry leaves the count short of 25.
            int[] flatGrid = gridStrings[i]
                .Split(',')
                .Where(s => int.TryParse(s, out _))
                .Select(s => int.Parse(s.Trim()))
                .ToArray();

            if (flatGrid.Length != 25)
            {
                Debug.LogError($"Grid {i + 1} must have exactly 25 numbers.");
                grids[i] = null;
            }
            else
            {
                int[,] grid2D = new int[5, 5];
                for (int j = 0; j < 25; j++)
                {
                    // Fills row by row: flat position 7 goes to row 1, column 2.
                    grid2D[j / 5, j % 5] = flatGrid[j];
                }
                grids[i] = grid2D;
            }
        }
    }

    public void CheckInputAgainstAllGrids()
    {
        int[] input = inputString
                      .Split('-')  // Split by hyphen (-)
                      .Where(s => int.TryParse(s, out _))  // Check if parsing to int is possible
                      .Select(int.Parse)  // Convert strings to integers
                      .ToArray();

        bool anyMatchFound = false;

        for (int g = 0; g < 6; g++)
        {
            if (grids[g] == null) continue;

            int[,] grid = grids[g];

            // Tries every ordered choice of input values, longest first; four inputs give 24
            // arrangements of four and 24 of three. Fewer than three inputs skips the loop, so
            // nothing matches.
            for (int length = input.Length; length >= 3; length--)
            {
                var permutations = GetPermutations(input, length);
                foreach (var perm in permutations)
                {
                    if (DoesSequenceExist(grid, perm))
                    {
                        anyMatchFound = true;
                        foreach (var val in perm)
                        {
                            string targetName = $"NumberGlow_{val}_G{g + 1}";
                            var targetObj = Bingo.UIManager.Instance.m_NumberGlow.FirstOrDefault(x => x.name == targetName);
                            if (targetObj != null && m_Glowing.Add(targetObj))
                            {
                                // A number found in several matches, or by a later check, keeps the
                                // one looping coroutine it has until DisableAllGlows stops it.
                                StartCoroutine(GlowEffect(targetObj));
                            }
                        }
                    }
                }
            }
        }

        if (!anyMatchFound)
        {
            Debug.Log("❌ No valid 3+ length sequences matched in any grid.");
        }
    }

    /// <summary>
    /// Builds all ordered selections of the given length by recursion, taking each remaining value
    /// in turn; n values yield n!/(n−length)! arrays, and repeated input values give repeated
    /// arrays.
    /// </summary>
    private List<int[]> GetPermutations(int[] nums, int length)
    {
        List<int[]> result = new List<int[]>();
        void Permute(List<int> chosen, List<int> remaining)
        {
            if (chosen.Count == length)
            {
                result.Add(chosen.ToArray());
                return;
            }

            for (int i = 0; i < remaining.Count; i++)
            {
                var newChosen = new List<int>(chosen) { remaining[i] };
                var newRemaining = new List<int>(remaining);
                newRemaining.RemoveAt(i);
                Permute(newChosen, newRemaining);
            }
        }
        Permute(new List<int>(), nums.ToList());
        return result;
    }

    /// <summary>
    /// Reads the sequence only forward along rows, columns and both diagonals; the reversed
    /// direction is still found because the permutations include the reversed order. The down-left
    /// pass starts at column len−1 so column c−i never drops below 0, and a length over 5 leaves
    /// every loop empty and returns false.
    /// </summary>
    private bool DoesSequenceExist(int[,] grid, int[] sequence)
    {
        int len = sequence.Length;

        // Horizontal
        for (int r = 0; r < 5; r++)
            for (int c = 0; c <= 5 - len; c++)
                if (Enumerable.Range(0, len).All(i => grid[r, c + i] == sequence[i]))
                    return true;

        // Vertical
        for (int c = 0; c < 5; c++)
            for (int r = 0; r <= 5 - len; r++)
                if (Enumerable.Range(0, len).All(i => grid[r + i, c] == sequence[i]))
                    return true;

        // Diagonal ↘
        for (int r = 0; r <= 5 - len; r++)
            for (int c = 0; c <= 5 - len; c++)
                if (Enumerable.Range(0, len).All(i => grid[r + i, c + i] == sequence[i]))
                    return true;

        // Diagonal ↙
        for (int r = 0; r <= 5 - len; r++)
            for (int c = len - 1; c < 5; c++)
                if (Enumerable.Range(0, len).All(i => grid[r + i, c - i] == sequence[i]))
                    return true;

        return false;
    }

    /// <summary>
    /// Swaps the two sprites every 0.4 seconds until stopped; an object with no Image ends at once
    /// yet stays in the glowing set, so it is not retried before DisableAllGlows.
    /// </summary>
    IEnumerator GlowEffect(GameObject obj)
    {
        Image img = obj.GetComponent<Image>();
        if (img == null) yield break;

        while (true)
        {
            img.sprite = glowSprite;
            yield return new WaitForSeconds(0.4f);
            img.sprite = defaultSprite;
            yield return new WaitForSeconds(0.4f);
        }
    }

    public void DisableAllGlows()
    {
        // The blink loops are the only coroutines this component starts. Clearing the set lets a
        // later check start fresh loops for the same images, and resetting sprites keeps an image
        // stopped mid-blink from staying on the glow sprite.
        StopAllCoroutines();
        m_Glowing.Clear();
        foreach (GameObject obj in Bingo.UIManager.Instance.m_NumberGlow)
        {
            Image img = obj.GetComponent<Image>();
            if (img != null)
            {
                img.sprite = defaultSprite;
            }
        }
    }
}
