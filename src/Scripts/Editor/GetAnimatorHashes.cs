/*
 * On Start, overwrites a text file with one C# line per listed animator state name, in the form
 * public const int NAME = followed by Animator.StringToHash of that name.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.CodeDom;

public class GetAnimatorHashes : MonoBehaviour 
{
    void Start()
    {
        var targetPath = "C:\\Users\\Belnerio\\Desktop\\hash.txt";

        using (StreamWriter strw = new StreamWriter(targetPath, false))
        {
            StringBuilder strb = new StringBuilder ();

            string[] testItems = { "IDLE","ATTACK","DISABLED","MOVEMENT","Lying","Lying_Hurt","Hurt","Dizzy","Dizzy_Run" };
                
            foreach (var name in testItems)
            {
                strb
                    .AppendLine(@"public const int " + name + " = " + Animator.StringToHash (name) + ";");
            }

            strw.Write(strb.ToString());
        }
    }
}
