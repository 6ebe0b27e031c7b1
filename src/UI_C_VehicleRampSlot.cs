using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ramp slot and its queue of parts to detach. Its timer works on the first job of the queue
/// every frame; a finished job is saved and the next one starts.
/// </summary>
public class UI_C_VehicleRampSlot : MonoBehaviour
{
    public List<VehiclePartDetachJob> vehiclePartDetachJobs = new List<VehiclePartDetachJob>();

    private void Start()
    {
        StartCoroutine(DetachTimer());
    }

    private IEnumerator DetachTimer()
    {
        while (true)
        {
            if (vehiclePartDetachJobs.Count > 0)
            {
                VehiclePartDetachJob Job = vehiclePartDetachJobs[0];
                Job.SecondsElapsedToDetach = System.Math.Min(Job.SecondsElapsedToDetach + Time.deltaTime, Job.SecondsToDetach);
                Job.On_DetachSecondsChange();
                if (Job.SecondsElapsedToDetach >= Job.SecondsToDetach)
                {
                    vehiclePartDetachJobs.Remove(Job);
                    UpdateVehiclePartsDatabase(Job);
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Writes the job's elapsed seconds to its row in VehicleParts. A job finished early by its row,
    /// which stops this slot's coroutines, is still queued: it leaves the queue here and the timer
    /// starts again on the next job.
    /// </summary>
    public void UpdateVehiclePartsDatabase(VehiclePartDetachJob Job)
    {
        JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE VehicleParts SET SecondsElapsedToDetach=? WHERE VID=? and VehiclePartTypeID=?", Job.SecondsElapsedToDetach, Job.VehicleID, Job.VehiclePartTypeID);
        if (Job.SecondsElapsedToDetach >= Job.SecondsToDetach && vehiclePartDetachJobs.Remove(Job))
        {
            StartCoroutine(DetachTimer());
        }
    }
}
