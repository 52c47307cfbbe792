using System.Linq;
using FunTripleChance;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>FunTripleChance's three history columns, in the engine stand-in (its game is not in this code).</summary>
    public class FunTripleChanceHistoryTests
    {
        [Fact]
        public void RowsGoToTheirColumnsAndClearAllDataEmptiesThemAfterAFrame()
        {
            GameObject prefab = new GameObject("HistoryItem");
            HistoryBase row = prefab.AddComponent<HistoryBase>();
            row.m_HistoryResult = new GameObject("Result").AddComponent<TextMeshProUGUI>();
            row.m_HistoryResult.transform.SetParent(prefab.transform, false);
            // The prefab is handed to a UIManager in the scene before any row is added.
            new GameObject("UIManager").AddComponent<UIManager>().historyPrefab = row;
            GameHistoryHandler history = new GameObject("GameHistoryHandler").AddComponent<GameHistoryHandler>();
            history.singleDigitParent = new GameObject("Single").transform;
            history.doubleDigitParent = new GameObject("Double").transform;
            history.tripleDigitParent = new GameObject("Triple").transform;

            history.AddSingleDigitHistory("7");
            history.AddDoubleDigitHistory("42");
            history.AddSingleDigitHistory("3");
            history.AddTripleDigitHistory("905");
            Assert.Equal(new[] { "7", "3" }, Rows(history.singleDigitParent));
            Assert.Equal(new[] { "42" }, Rows(history.doubleDigitParent));
            Assert.Equal(new[] { "905" }, Rows(history.tripleDigitParent));
            Assert.Equal("", row.m_HistoryResult.text); // the prefab itself is untouched

            history.ClearAllData();
            // The rows are checked only after one engine frame has run.
            Engine.Frame();
            Assert.All(new[] { history.singleDigitParent, history.doubleDigitParent, history.tripleDigitParent }, c => Assert.Empty(Rows(c)));
        }

        /// <summary>
        /// Each child row's text, in child order.
        /// </summary>
        static string[] Rows(Transform column) => column.Cast<Transform>().Select(t => t.GetComponent<HistoryBase>().m_HistoryResult.text).ToArray();
    }
}
