/*
 * Story dialog window, reachable through the static runtime while it exists. Awake loads the
 * dialog container prefab from Resources and maps five speaker names to the matching objects in
 * dictors. NextReplic shows only the current line's speaker and localizes its text. EndDialog adds
 * the current level number to dialogsCompletedLevelNumbers and closes the window.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class WindowDialog : BaseWindow
{
	public static WindowDialog runtime = null;

	public GameObject nextBtn;
	public UILabel replic_label;

	
	private Dictionary<string, GameObject> dictorsDictionary = null;
	public List<GameObject> dictors;

	private DialogContainer dialogContainer;
	private Dialog curDialog;

	private int replicNum;

	void Awake()
	{
		runtime = this;
		GameObject prefabDialogContainer = Resources.Load("Prefabs/Containers/DialogContainer") as GameObject;
		dialogContainer = prefabDialogContainer.GetComponent<DialogContainer>();

		dictorsDictionary = new Dictionary<string, GameObject>();
		// FirstOrDefault gives null if dictors has no object with that name, and the key is still
		// added.
		dictorsDictionary.Add("Archer", dictors.FirstOrDefault(a => a.name == "Archer")); 
		dictorsDictionary.Add("Knight", dictors.FirstOrDefault(a => a.name == "Knight"));
		dictorsDictionary.Add("Governor", dictors.FirstOrDefault(a => a.name == "Governor"));
		dictorsDictionary.Add("OldWarrior", dictors.FirstOrDefault(a => a.name == "OldWarrior"));
		dictorsDictionary.Add("Goblin", dictors.FirstOrDefault(a => a.name == "Goblin"));

    }

	public void DialogInit()
	{
		EndDialog();
	}

	void btnNextClick()
	{
		// At the last index, replicNum is not advanced. With 3 lines, clicks move it from 0 to 1
		// to 2, and the next click ends the dialog.
		if (replicNum == curDialog.replics.Count - 1)
		{
			EndDialog();
		} else
		{
			replicNum ++;
			NextReplic ();
		}
	}

	void btnSkipClick()
	{
		EndDialog();
	}

	private void NextReplic()
	{
		Replic curReplic = curDialog.replics[replicNum];
		for (int i = 0; i < dictors.Count; i++)
		{
			dictors[i].SetActive(false);
		}
		// The speaker's name must be one of the five keys added in Awake, or the dictionary lookup
		// throws.
		dictorsDictionary[curReplic.dictor.ToString()].SetActive(true);
		replic_label.GetComponent<UILocalize>().key = curReplic.replicKey;
		replic_label.GetComponent<UILocalize>().Localize();
	}

	private void EndDialog()
	{
		GlobalDataKeeper.dialogsCompletedLevelNumbers.Add(GlobalDataKeeper.currentLevelNum);
		MenuController.runtime.CloseWindow(transform);
	}

    void OnDestroy()
    {
        runtime = null;
    }
}
