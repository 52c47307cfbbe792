/*
 * Switches between the game history and result details panels, showing the selected tab's button
 * image and hiding the other.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TitliSorat
{
    public class InfoPanel : MonoBehaviour
    {
        [SerializeField] private Button m_GameHistory;
        [SerializeField] private GameObject GameHistory;

        [SerializeField] private Button m_ResultDetails;
        [SerializeField] private GameObject ResultDetails;

        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            // The history tab is shown first, before any click.
            ShowPanel(m_GameHistory, GameHistory);
            m_GameHistory.onClick.AddListener(() => ShowPanel(m_GameHistory, GameHistory));
            m_ResultDetails.onClick.AddListener(() => ShowPanel(m_ResultDetails, ResultDetails));
        }

        /// <summary>
        /// Both panels and both button images are set on each call, so only the chosen panel is
        /// left active.
        /// </summary>
        void ShowPanel(Button activeButton, GameObject activePanel)
        {
            GameHistory.SetActive(activePanel == GameHistory);
            ResultDetails.SetActive(activePanel == ResultDetails);

            m_GameHistory.GetComponent<Image>().enabled = (activeButton == m_GameHistory);
            m_ResultDetails.GetComponent<Image>().enabled = (activeButton == m_ResultDetails);
        }
    }
}
