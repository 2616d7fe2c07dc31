/*
 * Builds the dashboard list by cloning a template row once for each generator whose ID is non-zero
 * and that is not an event generator. Later rebuilds reuse the rows already made. The list is
 * rebuilt on enable, on Start and on each GENERATOR_DATA_UPDATED message while enabled. After each
 * rebuild, rows are revealed in order up to the first generator still at level 0, and the child
 * BoatPopup is initialised and moved to the end of the sibling order.
 */
using UnityEngine;
using System.Collections.Generic;

[NavigationID(ID = "DashboardPopup")]
public class DashboardPopup : MonoBehaviour
{
    [SerializeField]
    private DashboardListItem listItemTemplate;

    private List<DashboardListItem> entries = new List<DashboardListItem>();

    public static string ResourcePath { get { return "Popups/DashboardPopup"; } }
    
    private void OnEnable()
    {
        Populate();
        Messenger.AddListener("GENERATOR_DATA_UPDATED", Populate);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("GENERATOR_DATA_UPDATED", Populate);
    }
    
    private void Start ()
    {
        Populate();
	}

    public void Populate()
    {
        // The template is switched on while cloning so the clones start active, then switched off
        // again after the loop.
        listItemTemplate.gameObject.SetActive(true);
        listItemTemplate.transform.localScale = Vector3.one;

        int index = 0;
        List<ServiceGeneratorData> generatorList = Managers.Generator.GeneratorList;
        for(int i = 0; i < generatorList.Count; ++i)
        {
            if(generatorList[i].ID  == 0)
            {
                continue;
            }

            if (generatorList[i].IsEventGenerator)
            {
                continue;
            }

            DashboardListItem entry;
            if (index < entries.Count)
            {
                entry = entries[index];
            }
            else
            {
                entry = Instantiate(listItemTemplate);
                entries.Add(entry);
            }

            // A fresh clone's "(Clone)" suffix becomes the ID, e.g. "(7)" for generator 7; reused
            // rows no longer contain "Clone", so their name is kept.
            entry.name = entry.transform.name.Replace("Clone", generatorList[i].ID.ToString());
            entry.transform.SetParent(listItemTemplate.transform.parent);
            entry.transform.localScale = Vector3.one;
            entry.Populate(generatorList[i]);            
            ++index;
        }

        listItemTemplate.gameObject.SetActive(false);

        ShowGenerators();

        BoatPopup boat = GetComponentInChildren<BoatPopup>();
        boat.Initialize();
        boat.transform.SetAsLastSibling();
    }

    private void ShowGenerators(){
        bool isVis = true;
        // Example: levels 3, 1, 0, 0, 2 show the first three rows and hide the last two, because
        // visibility turns off after the first level-0 row.
        for (int i = 0; i < entries.Count; i++){
            int lev = Managers.Generator.GetGeneratorLevel(entries[i].GeneratorID);
            entries[i].gameObject.SetActive(isVis);
            if (lev == 0){
                isVis = false;
            }
        }
    }
}
