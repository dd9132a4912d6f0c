/*
 * On start, sets each of the renderer's materials to write depth, gives liquids a random colour
 * from soupColors, and then raises every material's alpha toward opaque over about a second.
 */
using UnityEngine;
using System.Collections;

public class soupFade : MonoBehaviour {
    private Color _color = new Color(1f, 1f, 1f, 0f);
    private bool isFading;
    private Renderer renderer;

    public bool isLiquid;
    public Color[] soupColors;

	// Use this for initialization
	void Start () {
        renderer = GetComponent<Renderer>();

        Material[] mats = renderer.materials;
        for (int i = 0; i < mats.Length; i++)
        {
            mats[i].SetInt("_ZWrite", 1);
        }

        if (isLiquid)
        {
            // With int arguments the upper bound is excluded, so any index of soupColors can be
            // picked; an empty array makes the lookup fail.
            int soupSelect = Random.Range(0, soupColors.Length);
            _color = soupColors[soupSelect];
            renderer.material.SetColor("_Color", _color);
        }

        if (!isFading)
        {
            StartCoroutine("fadeIn");
        }
    }

    IEnumerator fadeIn()
    {
        isFading = true;
        Material[] mats = renderer.materials;
        // Each step lerps the current alpha toward 1 by a growing f, once every 0.05 s, for about
        // 20 steps.
        for (float f = 0.0f; f < 1.0f; f += 0.05f)
        {
            foreach (Material mat in mats)
            {
                float _orgvalue = mat.color.a;
                _color = new Color(mat.color.r, mat.color.g, mat.color.b, Mathf.Lerp(_orgvalue, 1f, f));
                mat.color = _color;
            }
            yield return new WaitForSeconds(0.05f);
        }
    }
}
