/*
 * Fills a splash screen: it finds the descendant named "Image", swaps in SplashImage2 if one is
 * set, and scales the image by 96 divided by the screen DPI. For example, a 192-DPI screen gives a
 * scale of 0.5.
 */
using UnityEngine;
using UnityEngine.UI;
public class CLR_SplashImage : MonoBehaviour
{
    public Sprite SplashImage2;
    public Canvas canvas;


    Image aBMP;
    // Use this for initialization
    void Start()
    {
        FindAllGOs(transform);
    }

    //查找节点
    void FindAllGOs(Transform tr)
    {
        GameObject childGO = tr.gameObject;

        //地图背景第1级
        if (childGO.name.Equals("Image"))
        {
            aBMP = childGO.GetComponent<Image>();
            if (SplashImage2 != null)
                aBMP.sprite = SplashImage2;

            aBMP.transform.localScale = new Vector3(96.0f / Screen.dpi, 96.0f / Screen.dpi, 96.0f / Screen.dpi);  //canvas size 1920
        }

        //遍历
        for (int i = 0; i < tr.transform.childCount; i++)
        {
            Transform childTr = tr.transform.GetChild(i);
            FindAllGOs(childTr);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
