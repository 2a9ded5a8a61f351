/*
 * Declares no members; its behavior comes entirely from TriggerDamageObjects.
 */
using UnityEngine;
using IXTEVIO.Models;

namespace IXTEVIO.Views
{
    public class ElectricityStream : TriggerDamageObjects
    {
    }
}
