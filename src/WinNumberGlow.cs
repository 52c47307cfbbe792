/*
 * Names six tables of number glow objects from comma-separated value strings, then shows only the
 * objects whose number matches one of five configured glow values. Start runs the steps in order:
 * naming first so the name-prefix match can find the objects, then collecting every table into one
 * list, hiding all, and activating matches at once. The delayed variant repeats the activation
 * after half a second.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class BoxWinData
{
    public string boxName;
    public string winAmount;

    /// <summary>
    /// Returns the box name as a number, or -1 when it does not parse; "7" gives 7.
    /// </summary>
    public int GetBoxIndex()
    {
        return int.TryParse(boxName, out int index) ? index : -1;
    }

    /// <summary>
    /// An unparsable amount counts as 0.
    /// </summary>
    public float GetWinAmount()
    {
        return float.TryParse(winAmount, out float value) ? value : 0f;
    }
}

public class WinNumberGlow : MonoBehaviour
{
    public List<GameObject> Table1List = new List<GameObject>();
    public List<GameObject> Table2List = new List<GameObject>();
    public List<GameObject> Table3List = new List<GameObject>();
    public List<GameObject> Table4List = new List<GameObject>();
    public List<GameObject> Table5List = new List<GameObject>();
    public List<GameObject> Table6List = new List<GameObject>();

    public string Table1Values;
    public string Table2Values;
    public string Table3Values;
    public string Table4Values;
    public string Table5Values;
    public string Table6Values;

    [Header("Glow Numbers (0 means no glow)")]
    public float GlowNum_1;
    public float GlowNum_2;
    public float GlowNum_3;
    public float GlowNum_4;
    public float GlowNum_5;

    /// <summary>
    /// Holds all six tables in one list so activation and hiding walk a single collection; filled
    /// by CollectAllObjects.
    /// </summary>
    private List<GameObject> allObjects = new List<GameObject>();

    void Start()
    {
        AssignNames();
        CollectAllObjects();
        DeactivateAll();
        ActivateGlowObjectsInstant();
    }

    void AssignNames()
    {
        AssignNamesToList(Table1List, Table1Values, "1");
        AssignNamesToList(Table2List, Table2Values, "2");
        AssignNamesToList(Table3List, Table3Values, "3");
        AssignNamesToList(Table4List, Table4Values, "4");
        AssignNamesToList(Table5List, Table5Values, "5");
        AssignNamesToList(Table6List, Table6Values, "6");
    }

    void AssignNamesToList(List<GameObject> list, string nameString, string groupTag)
    {
        if (list == null || string.IsNullOrWhiteSpace(nameString)) return;

        string[] names = nameString.Split(',');
        // Pairs objects with values by position and stops at the shorter of the two, so extra
        // objects keep their existing names; the name format matches the one
        // MultiGridMatchGlowManager looks up.
        for (int i = 0; i < list.Count && i < names.Length; i++)
        {
            if (list[i] != null)
            {
                string number = names[i].Trim();
                list[i].name = $"NumberGlow_{number}_G{groupTag}";
            }
        }
    }

    void CollectAllObjects()
    {
        allObjects.Clear();
        allObjects.AddRange(Table1List);
        allObjects.AddRange(Table2List);
        allObjects.AddRange(Table3List);
        allObjects.AddRange(Table4List);
        allObjects.AddRange(Table5List);
        allObjects.AddRange(Table6List);
    }

    public void ActivateGlowObjectsInstant()
    {
        float[] glowNumbers = { GlowNum_1, GlowNum_2, GlowNum_3, GlowNum_4, GlowNum_5 };

        foreach (float num in glowNumbers)
        {
            if (num == 0) continue; // Skip 0s (no glow)

            // The trailing "_G" stops a value from matching a longer number: 1 matches
            // NumberGlow_1_G3 but not NumberGlow_12_G3, and the object with that number in every
            // table lights up.
            string targetName = $"NumberGlow_{num}_G";

            foreach (GameObject obj in allObjects)
            {
                if (obj != null && obj.name.StartsWith(targetName))
                {
                    obj.SetActive(true);
                }
            }
        }
    }

    // ✅ This triggers the Coroutine to activate after delay
    public void ActivateGlowObjectsWithDelayNumberAnim()
    {
        StartCoroutine(ActivateGlowObjectsWithDelay());
    }

    IEnumerator ActivateGlowObjectsWithDelay()
    {
        // The glow values are read after the wait, so changes made during the half second take
        // effect.
        yield return new WaitForSeconds(0.5f);
        float[] glowNumbers = { GlowNum_1, GlowNum_2, GlowNum_3, GlowNum_4, GlowNum_5 };

        foreach (float num in glowNumbers)
        {
            if (num == 0) continue; // Skip 0s (no glow)

            string targetName = $"NumberGlow_{num}_G";

            foreach (GameObject obj in allObjects)
            {
                if (obj != null && obj.name.StartsWith(targetName))
                {
                    obj.SetActive(true);
                }
            }
        }
    }

    void DeactivateAll()
    {
        foreach (GameObject obj in allObjects)
        {
            // Null entries in the tables are skipped here and in activation.
            if (obj != null) obj.SetActive(false);
        }
    }

    public void DeactivateAllGlow()
    {
        DeactivateAll();
    }
}
