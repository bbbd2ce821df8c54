using System.Collections.Generic;
using UnityEngine;

public class IconProgressIndicator : MonoBehaviour {

	public int MinValue;
	public int MaxValue;

	[SerializeField]
	private int value;
	public int Value{
		get { return value; }
		set{
			this.value = Mathf.Clamp( value, MinValue, MaxValue );

			if(this.value > indicators.Count) return;//don't recalculate the active indicators if the value is greater than the number of indicators
			for(int i = 0 ; i < this.value ; i++) indicators[i].SetActive( true );//for the indicators that are within the [0,value] range set them as active (these are the indicators that need to be filled)
			for(int i = this.value ; i < MaxValue ; i++) indicators[i].SetActive( false );
		}
	}
	public GameObject Template;
	[SerializeField, HideInInspector]
	List<GameObject> indicators = new List<GameObject>();

	void Start () {
		InstantiateIndicators();
	}

	void InstantiateIndicators () {
		if(indicators.Count == MaxValue) return;//nothing to do

		if(indicators.Count > MaxValue){//if the number of indicators must be reduced
			// Going from the end keeps RemoveAt from shifting indicators not yet visited.
			for (int i = indicators.Count - 1; i >= MaxValue; i--) {//for the indicator we need to discard
				GameObject.Destroy( indicators[i] );//destroy them
				indicators.RemoveAt( i );//remove them from the list so they can be regenerated if the necessary later
			}
		}else {//if the number of indicators need to be increased
			for(int i = indicators.Count; i < MaxValue ; i++){//for the indicator we need to generate
				var indicator = Instantiate( Template );//instantiate a copy of the template
				indicator.transform.SetParent( transform, false );//set it as a child of the panel

				// With value 3 and MaxValue 5, icons 0 to 2 start active and icons 3 and 4 start
				// inactive.
				indicator.SetActive( i < value );//set it as active or inactive
				indicators.Add( indicator );//add it to the indicator list for future iterations
			}
		}

	}

	public void OnValidate(){
		InstantiateIndicators();//need to instantiate or destroy indicators as necessary whenever a change occurs in the unity editor panel
		// Going through the setter clamps the stored value again after MinValue or MaxValue are
		// edited.
		Value = value;//if one of the parameters was changed via the editor recalculate the indicators as necessary
	}
}
