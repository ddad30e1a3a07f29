using UnityEngine;
public class ABTesting : MonoBehaviour
{

	public int ngroups;
	public int[] repartitions;
	private int group_;
	public string version;

	public ABTesting()
	{
	}

	public int group
	{
		get
		{
			// 0 doubles as "not loaded", so group 0 is read from PlayerPrefs again on every access.
			if (this.group_ == 0)
			{
				this.group_ = PlayerPrefs.GetInt("abtesting_group");
				if (!PlayerPrefs.HasKey("abtesting_group"))
				{
					int num = 0;
					int[] array = this.repartitions;
					for (int i = 0; i < array.Length; i++)
					{
						int num2 = array[i];
						num += num2;
					}
					// Weighted pick. With repartitions {30,70}, a draw of 0-29 gives group 0 and
					// 30-99 gives group 1. Only the first ngroups entries are tested, but all
					// entries count toward the total.
					int num3 = Random.Range(0, num);
					for (int j = 0; j < this.ngroups; j++)
					{
						if (num3 < this.repartitions[j])
						{
							this.group_ = j;
							break;
						}
						num3 -= this.repartitions[j];
					}
					PlayerPrefs.SetInt("abtesting_group", this.group_);
					PlayerPrefs.Save();
				}
			}
			return this.group_;
		}
	}

	private void Awake()
	{
		PluginScript.Instance.track("ABTesting/group" + this.group + "/version" + this.version);
	}
}
