/*
 * On each enable, the HUD's popup elements are hidden and the lines are rebuilt from a fixed
 * table, each value read from Managers.Stats and formatted as a large number. The template is
 * active only while it is copied, so the copies start active and the template stays hidden.
 */
using TMPro;
using UnityEngine;
using CalveLor;

/// <summary>
/// The player's lifetime counters, one line each.
/// </summary>
public class StatsPopup : GenericPopup
{
	public static string ResourcePath { get { return "Popups/StatsPopup"; } }

	/// <summary>
	/// Column 0 is the statistic key and column 1 its label; GetLength(0) counts the seven rows,
	/// and a counter never incremented shows 0.
	/// </summary>
	static readonly string[,] kStatistics = {
		{ StatisticKeys.SC_EARNED, "Sand Dollars earned" },
		{ StatisticKeys.SC_SPENT, "Sand Dollars spent" },
		{ StatisticKeys.NUM_TAPS, "Taps" },
		{ StatisticKeys.BUILDINGS_UPGRADED, "Upgrades bought" },
		{ StatisticKeys.HEROES_FOUND, "Survivors found" },
		{ StatisticKeys.TOTAL_RESETS, "Times sailed away" },
		{ StatisticKeys.MAX_PLAYER_LEVEL, "Highest level" },
	};

	[SerializeField] private Transform statsRoot;
	[SerializeField] private TextMeshProUGUI statTemplate;

	protected override void OnEnable()
	{
		base.OnEnable();
		MainHUDController.Instance.ShowHUDElements(MainHUDController.EElement.Popup, false);
		Populate();
	}

	private void Populate()
	{
		// Lines from the last opening are replaced.
		statsRoot.DestroyChildren();
		statTemplate.gameObject.SetActive(true);
		for (int i = 0; i < kStatistics.GetLength(0); i++)
		{
			TextMeshProUGUI line = Instantiate(statTemplate);
			line.transform.SetParent(statsRoot);
			line.transform.Identity();
			line.text = kStatistics[i, 1] + ": " + AppUtil.FormatLargeNumberAsString(Managers.Stats.GetStatistic(kStatistics[i, 0]));
		}
		// The copies keep their own active state, so only the template is hidden here.
		statTemplate.gameObject.SetActive(false);
	}
}
