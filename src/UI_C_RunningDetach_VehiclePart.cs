/*
 * Displays one vehicle-part detach job on a ramp slot: part name, image, progress bar, time left
 * and a diamond speed-up price. OnDetachCompleted is raised when the job finishes. UpdateData
 * binds the job and slot, sets the first state and subscribes to the job's OnDetachSecondsChange,
 * so Job_OnDetachSecondsChange refreshes the row on each tick. StartDetachProgress is a coroutine
 * that drives the same display from frame time instead. FinishVehiclePartDetachingWithDiamonds
 * charges diamonds, forces the job complete, persists it through the slot and raises completion.
 * UpdateFinishedData shows an already finished part without binding a job.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
public class UI_C_RunningDetach_VehiclePart : MonoBehaviour
{
    public VehiclePartDetachJob Job;
    public Text txt_VehiclePartName;
    public Image img_VehiclePart;
    public Slider pb_DetachStatus;
    public Button btn_FinishDetaching;
    public Text txt_DetachSecondsLeft;
    public Text txt_DiamondCount;
    /// <summary>
    /// Set only by UpdateData; the diamond speed-up uses it to stop the slot's coroutines and write
    /// the job back.
    /// </summary>
    UI_C_VehicleRampSlot CurrentVehicleRampSlot;

    #region  - - - EVENTS - - -
    public delegate void UI_C_Action(VehiclePartDetachJob VPDJ);
    public event UI_C_Action OnDetachCompleted;
    /// <summary>
    /// The null check skips raising when nobody has subscribed.
    /// </summary>
    public virtual void On_DetachCompleted(VehiclePartDetachJob VPDJ)
    {
        if ( OnDetachCompleted != null )
        {
            OnDetachCompleted(VPDJ);
        }
    }
    #endregion


    public void UpdateFinishedData( StaticVehicle SV, int VehiclePartTypeID )
    {
        // SV must contain a part of this type; otherwise staticVehiclePart is null when its name
        // or image is read.
        StaticVehiclePart staticVehiclePart = SV.VehicleParts.Where( X => X.VehiclePartTypeID == VehiclePartTypeID ).FirstOrDefault();

        // Type ids divisible by 7, such as 7 or 14, show the vehicle image at index 8 instead of a
        // part image.
        if ( ( VehiclePartTypeID % 7 ) == 0 )
        {
            img_VehiclePart.sprite = SV.getVehicleImage( 8 );
        } else
        {
            img_VehiclePart.sprite = staticVehiclePart.getVehiclePartImage();
        }

        txt_VehiclePartName.text = staticVehiclePart.VehiclePartName;
        btn_FinishDetaching.gameObject.SetActive( false );
        // Slider clamps 100 to its maxValue, so the bar shows full.
        pb_DetachStatus.value = 100;
        txt_DetachSecondsLeft.text = "Finished";
    }

    public void UpdateData( VehiclePartDetachJob J, StaticVehicle SV, UI_C_VehicleRampSlot RSlot )
    {

        this.Job = J;
        this.CurrentVehicleRampSlot = RSlot;

        StaticVehiclePart staticVehiclePart = SV.VehicleParts.Where( X => X.VehiclePartTypeID == Job.VehiclePartTypeID ).FirstOrDefault();
        txt_VehiclePartName.text = staticVehiclePart.VehiclePartName;
        // Clearing first keeps one click handler on a reused row, so one click charges once.
        btn_FinishDetaching.onClick.RemoveAllListeners();
        btn_FinishDetaching.onClick.AddListener( FinishVehiclePartDetachingWithDiamonds );

        // For example, SecondsToDetach 120 with 30 elapsed leaves 90, which is truncated to int
        // for the price and the timer text.
        float SecondsLeft = J.SecondsToDetach - J.SecondsElapsedToDetach;

        if ( SecondsLeft <= 0 )
        {
            btn_FinishDetaching.gameObject.SetActive( false );
            pb_DetachStatus.value = 100;
            txt_DetachSecondsLeft.text = "Finished";
        } else
        {
            btn_FinishDetaching.gameObject.SetActive( true );
            txt_DiamondCount.text = GameSettings.getVehiclePartDetachSpeedUpDiamondCost( (int)SecondsLeft ).ToString( "N0" );

            pb_DetachStatus.value = 0;
            txt_DetachSecondsLeft.text = GameSettings.getFormattedSeconds( (int)SecondsLeft );
        }

        if ( ( Job.VehiclePartTypeID % 7 ) == 0 )
        {
            img_VehiclePart.sprite = SV.getVehicleImage( 8 );

            // For these type ids, the button is disabled while the slot holds more than one detach
            // job. The next tick in Job_OnDetachSecondsChange enables it again.
            if ( RSlot.vehiclePartDetachJobs.Count > 1 )
            {
                btn_FinishDetaching.interactable = false;
            } else
            {
                btn_FinishDetaching.interactable = true;
            }
        } else
        {
            img_VehiclePart.sprite = staticVehiclePart.getVehiclePartImage();
        }

        // Each call adds another handler and this class never removes one, so bind a given job
        // once.
        Job.OnDetachSecondsChange += Job_OnDetachSecondsChange;
    }
    public void Job_OnDetachSecondsChange( VehiclePartDetachJob DetachQueueValue )
    {
        if ( ( DetachQueueValue.VehiclePartTypeID % 7 ) == 0 )
        {
            if ( btn_FinishDetaching.interactable == false )
            {
                btn_FinishDetaching.interactable = true;
            }
        }

        // Gives a 0–1 ratio: 30 elapsed of 120 fills a quarter of the bar.
        float BarAmount = DetachQueueValue.SecondsElapsedToDetach / DetachQueueValue.SecondsToDetach;
        pb_DetachStatus.value = BarAmount;

        // Truncates toward zero, so 89.7 seconds left is shown and priced as 89.
        int SecondsLeft = (int)( DetachQueueValue.SecondsToDetach - DetachQueueValue.SecondsElapsedToDetach );

        txt_DetachSecondsLeft.text = GameSettings.getFormattedSeconds( SecondsLeft );
        txt_DiamondCount.text = GameSettings.getVehiclePartDetachSpeedUpDiamondCost( SecondsLeft ).ToString( "N0" );

        // Completion tests the unrounded difference, so it fires only when elapsed reaches the
        // total, not when the truncated value first reads 0.
        if ( DetachQueueValue.SecondsToDetach - DetachQueueValue.SecondsElapsedToDetach <= 0 )
        {
            btn_FinishDetaching.gameObject.SetActive( false );
            pb_DetachStatus.value = 100;
            txt_DetachSecondsLeft.text = "Finished";
            // Raises with the bound Job field rather than the event argument.
            On_DetachCompleted(Job);
        }
    }

    void FinishVehiclePartDetachingWithDiamonds()
    {
        // Priced on the whole seconds left, as the button's label shows.
        int ReduceDiamondCount = GameSettings.getVehiclePartDetachSpeedUpDiamondCost( (int)( Job.SecondsToDetach - Job.SecondsElapsedToDetach ) );

        // ReduceDiamond's result gates the speed-up; when it returns false, the job and display
        // stay unchanged. The reason text carries the vehicle id and the part type.
        if ( JaldeRexSingleton<GameController>.Instance.ReduceDiamond(ReduceDiamondCount, (Job.VehicleID + " | " + Job.VehiclePartTypeID + " VehiclePart SpeedUp Detaching") ) )
        {
            // Coroutines on both this row and the slot are stopped before the job is forced
            // complete.
            StopAllCoroutines();
            CurrentVehicleRampSlot.StopAllCoroutines();
            // Setting elapsed to the total makes seconds left exactly 0 before the slot writes the
            // job to the database.
            Job.SecondsElapsedToDetach = Job.SecondsToDetach;
            CurrentVehicleRampSlot.UpdateVehiclePartsDatabase( Job );

            btn_FinishDetaching.gameObject.SetActive( false );
            pb_DetachStatus.value = 100;
            txt_DetachSecondsLeft.text = "Finished";
            On_DetachCompleted(Job);
        }
    }

    public IEnumerator StartDetachProgress( float waitTime )
    {
        float timeElapsed = 0.0f;
        float barAmount = 0.0f;
        // Advances once per frame by Time.deltaTime. With waitTime 60, after 15 seconds the bar is
        // 0.25 and 45 seconds are shown.
        while ( timeElapsed < waitTime )
        {
            timeElapsed += Time.deltaTime;
            barAmount = timeElapsed / waitTime;
            pb_DetachStatus.value = barAmount;

            int SecondsLeft = (int)(waitTime - timeElapsed);
            txt_DetachSecondsLeft.text = GameSettings.getFormattedSeconds( SecondsLeft );
            txt_DiamondCount.text = GameSettings.getVehiclePartDetachSpeedUpDiamondCost( SecondsLeft ).ToString( "N0" );

            yield return null;
        }      
        // When the loop ends, this shows the finished state and raises completion for the bound
        // Job.
        StopAllCoroutines();
        btn_FinishDetaching.gameObject.SetActive( false );
        pb_DetachStatus.value = 100;
        txt_DetachSecondsLeft.text = "Finished";
        On_DetachCompleted(Job);
    }
    


}
