/*
 * Fills a testClass instance, serializes it to CSON, shows the text, then replaces it with the
 * enum read back after deserializing.
 */
using UnityEngine;
using UnityEngine.UI;

public class Playground : MonoBehaviour {

    public Text text;
	// Use this for initialization
	void Start () {
        CSON a = new CSON();
        testClass t = new testClass();
        t.int1 = 2;
        t.string1 = "jjj";
        t.test = new CSON();
        t.test["jj"].Int = 1;
        t.intArr.Add(1);
        t.intArr.Add(3);
        t.intArr.Add(10);
        t.testEnum = ETEST.TEST2;
        t.intArr2[0] = 2;
        t.intArr2[1] = 3;
        t.intArr2[2] = 4;
        CB_ActionNode a1 = new CB_ActionNode();
        a = CSON.ToCSON<testClass>(t);
        text.text = a.ToString();
       // Overwrites the serialized text set just above, so only the round-tripped enum name
       // remains visible.
       text.text=  CSON.FromCSON<testClass>(a).testEnum.ToString();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
