/*
 * Holds inspector-assigned play and stop buttons and a formula field.
 */
using UnityEngine;
using UnityEngine.UI;
public class GrapherItem : MonoBehaviour {

    [SerializeField]
    Button buttonPlay, buttonStop;
    [SerializeField]
    InputField inputFormula;

    void Awake () {
	
	}

    void Start()
    {
        
    }
}
