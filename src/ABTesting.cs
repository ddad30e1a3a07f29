/*
 * Picks a weighted test group once, stores it in PlayerPrefs, and reports it with the version
 * through the plugin's tracking call in Awake.
 */
using UnityEngine;
public class ABTesting : MonoBehaviour
{

	public int ngroups;
	public int[] repartitions;
	private int group_;
	public string version;

	public int group
	{
		get
		{
			// 0 doubles as "not loaded", so group 0 is read from PlayerPrefs again on every access.
			if (group_ == 0)
			{
				group_ = PlayerPrefs.GetInt("abtesting_group");
				if (!PlayerPrefs.HasKey("abtesting_group"))
				{
					int total = 0;
					for (int i = 0; i < repartitions.Length; i++)
					{
						total += repartitions[i];
					}
					// With repartitions {30, 70}, total is 100; a draw of 45 passes 30, drops to
					// 15, and falls below 70, giving group 1.
					int draw = Random.Range(0, total);
					for (int j = 0; j < ngroups; j++)
					{
						if (draw < repartitions[j])
						{
							group_ = j;
							break;
						}
						draw -= repartitions[j];
					}
					PlayerPrefs.SetInt("abtesting_group", group_);
					PlayerPrefs.Save();
				}
			}
			return group_;
		}
	}

	private void Awake()
	{
		PluginScript.Instance.track("ABTesting/group" + group + "/version" + version);
	}
}
