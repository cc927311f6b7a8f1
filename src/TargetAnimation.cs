/*
 * Moves a temporary copy of the source cell's army to the target cell over 0.2 seconds. It then
 * runs the callback and removes both the copy and itself. Setup must be called right after
 * AddComponent so the fields are filled when Unity calls Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TargetAnimation : MonoBehaviour
{
    Cell targetCell;
    Cell sourceCell;
    float duration;
    bool isStarted;

    GameObject movingObject;
    float distance;
    float speed;
    float timeStarted;
    Action onComplete;

    public void Setup(Cell sourceCell, Cell targetCell, Action onComplete)
    {
        this.targetCell = targetCell;
        this.sourceCell = sourceCell;
        this.duration = 0.2f;
        this.isStarted = false;
        this.onComplete = onComplete;
    }

    public void Start()
    {
        this.timeStarted = Time.time;
        // The copy hides its tents. The first banner found by the depth-first tag search shows the
        // source cell's units minus one, so at least one tagged banner must exist.
        GameObject animationObject = GameObject.Instantiate(sourceCell.armyObject);
        animationObject.transform.Find("Tents").gameObject.SetActive(false);
        List<GameObject> associatedBanners = animationObject.transform.FindObjectsWithTag("UnitCountBanner");
        associatedBanners[0].GetComponent<Banner>().SetUnits(sourceCell.Units - 1);

        // Parented to the source cell and reset in local space so it starts exactly on that cell.
        animationObject.transform.SetParent(sourceCell.transform);
        animationObject.transform.localPosition = Vector3.zero;
        animationObject.transform.localScale = Vector3.one;
        // The copy is visible if either end of the move is outside the fog.
        animationObject.SetActive(!targetCell.IsFoggy || !sourceCell.IsFoggy);

        this.movingObject = animationObject;

        this.distance = Vector3.Distance(animationObject.transform.position, targetCell.transform.position);
        // Speed covers the whole distance in the set duration: 1.5 units gives 7.5 units per
        // second.
        this.speed = this.distance / this.duration;
    }

    public void Update()
    {
        // MoveTowards never overshoots, so the copy stops on the target.
        this.movingObject.transform.position = Vector3.MoveTowards(this.movingObject.transform.position, this.targetCell.transform.position, this.speed * Time.deltaTime);
        // The end is decided by elapsed time, not by arrival.
        if (Time.time >= this.timeStarted + this.duration)
        {
            this.onComplete();
            Destroy(this.movingObject);
            Destroy(this);
        }
    }
}
