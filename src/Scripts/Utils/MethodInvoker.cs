/*
 * At Start, schedules each named method on Target to run at once and then every InvokeFrequency
 * seconds.
 */
using UnityEngine;

public class MethodInvoker : MonoBehaviour 
{
    public float InvokeFrequency = 1;
    public string[] Methods;
    public MonoBehaviour Target;

	// Use this for initialization
	void Start () 
    {
	    foreach (var m in this.Methods)
        {
            this.Target.InvokeRepeating(m, 0, this.InvokeFrequency);	
        }
	}
}
