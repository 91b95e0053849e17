using UnityEngine;
using System;

public class CopyrightTextScript : MonoBehaviour
{
    void Start()
    {
        var txt = GetComponent<UnityEngine.UI.Text> ();
		// In 2024 this gives "2019 - 2024"; in 2019 it gives just "2019".
		var year = DateTime.Now.Year.ToString() == "2019" ? "2019" : ("2019 - " + DateTime.Now.Year.ToString());
		txt.text = $"Copyright © {year} Velravio";
    }

    void Update()
    {
        
    }
}
