using UnityEngine;
 using UnityEngine.UI;
     
 /// <summary>
 /// Holds only a serialized label reference; both lifecycle methods are empty.
 /// </summary>
 public class TownManager : MonoBehaviour
 
 {
     
     [SerializeField]GameObject comingSoonLabel;

     // Use this for initialization
     void Start ()
     
     {
     
     }
     
     // Update is called once per frame
     void Update ()

     {

     }
 }
