/*
 * A clickable evolution slot that stores the evolution data assigned to it and passes that data to
 * OnItemClicked subscribers on each click of its UI item; with null data, as set for empty slots,
 * clicks are dropped.
 */
using System;
using UnityEngine;

public class PlayerCreatureDetailsPopUpEvolutionItem : MonoBehaviour {
    public tk2dBaseSprite sprite;
    public tk2dUIItem uiItem;
    public GameObject gildLevelObject;
    public tk2dTextMesh gildLevelText;
    private EvolutionData currentEvolutionData;

    public event Action<EvolutionData> OnItemClicked;

    private void Start() {
        uiItem.OnClick += EvolutionItemClickHandler;
    }

    private void EvolutionItemClickHandler() {
        if (currentEvolutionData != null) {
            if (OnItemClicked != null) {
                OnItemClicked(currentEvolutionData);
            }
        }
    }

    public void SetEvolutionData(EvolutionData evolutionData) {
        currentEvolutionData = evolutionData;
    }
}
