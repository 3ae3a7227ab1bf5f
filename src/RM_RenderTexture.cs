/*
 * At Start, measures the XY extent of this object and every descendant Renderer and renders that
 * area once into a new RenderTexture, using a temporary orthographic camera. It then builds an
 * inactive child "_DARK" object: a quad the size of the bounds that shows the render tinted black
 * and carries a PlayMakerFSM using the template from GOWithFSMTemplate. Update counts frames, and
 * after 50 it destroys the camera object and this component, leaving the child and texture in
 * place.
 */
using FullInspector;
using HutongGames.PlayMaker;
using UnityEngine;

public class RM_RenderTexture : MonoBehaviour
{
    public GameObject GOWithFSMTemplate;

    private RenderTexture rt;
    private Camera rendCam;
    private GameObject go;
    /// <summary>
    /// Grown in place by GetBounds on X and Y only; its Z stays at this object's position.
    /// </summary>
    private Bounds b;
    private int framesSinceStart;

    /// <summary>
    /// Widens b to cover this object's renderer bounds on X and Y; objects without a Renderer add
    /// nothing.
    /// </summary>
    void GetBounds(GameObject obj)
    {
        if (obj.GetComponent<Renderer>())
        {
            Bounds ObjBounds = obj.GetComponent<Renderer>().bounds;

            if (b.max.x < ObjBounds.max.x)
                b.SetMinMax(b.min, new Vector3(ObjBounds.max.x, b.max.y, b.max.z));

            if (b.min.x > ObjBounds.min.x)
                b.SetMinMax(new Vector3(ObjBounds.min.x, b.min.y, b.min.z), b.max);

            if (b.max.y < ObjBounds.max.y)
                b.SetMinMax(b.min, new Vector3(b.max.x, ObjBounds.max.y, b.max.z));

            if (b.min.y > ObjBounds.min.y)
                b.SetMinMax(new Vector3(b.min.x, ObjBounds.min.y, b.min.z), b.max);
        }
    }

    void RecursiveGetBounds(GameObject obj)
    {
        GetBounds(obj);
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            RecursiveGetBounds(obj.transform.GetChild(i).gameObject);
        }
    }
    void Start()
    {

        b = new Bounds();
        // Starting from a zero-size box at the pivot means the measured area always includes the
        // pivot.
        b.min = transform.position; ;
        b.max = transform.position;
        RecursiveGetBounds(this.transform.gameObject);


        go = new GameObject();
        go.name = "rendCamFor" + transform.name + UnityEngine.Random.Range(-9000, 9000).ToString();
        go.AddComponent<Camera>();
        go.layer = 9;

        // The camera looks along +Z from 500 units behind the center; with the near plane at 300,
        // anything more than 200 units in front of the object's Z plane is clipped.
        go.transform.position = b.center + new Vector3(0, 0, -500);

        var width = (b.max - b.min).x;
        var height = (b.max - b.min).y;

        Camera rendCam = go.GetComponent<Camera>();
        rendCam.orthographic = true;
        // The half-height sets the view height and the aspect makes the view width match; for
        // example, bounds of 400 by 200 give a size of 100 and an aspect of 2.
        rendCam.orthographicSize = height / 2f;
        rendCam.aspect = width / height;
        rendCam.backgroundColor = new Color(0, 0, 0, 0);
        rendCam.nearClipPlane = 300;
        rendCam.farClipPlane = 100000;

        // One texture pixel per world unit, truncated, so a width of 400.7 gives 400 pixels.
        RenderTexture newRenTex = new RenderTexture((int)(width), (int)(height), 16, RenderTextureFormat.Default);
        newRenTex.name = "NewRenTex" + transform.name + UnityEngine.Random.Range(-9000, 9000).ToString();
        newRenTex.anisoLevel = 4;
        newRenTex.depth = 24;

        rendCam.targetTexture = newRenTex;

        rendCam.Render();

        newRenTex.Create();

        Texture shadow = newRenTex;

        GameObject shadowgo = new GameObject();
        shadowgo.transform.parent = transform;
        shadowgo.transform.localPosition = new Vector3(0, 0, -50);
        // The name comes from the parent when there is one; otherwise it comes from this object.
        shadowgo.name = (transform.parent != null ? transform.parent : transform).name + "_DARK";

        var fsmTemplate = GOWithFSMTemplate.GetComponent<PlayMakerFSM>().FsmTemplate;

        PlayMakerFSM currentFSM = shadowgo.AddComponent<PlayMakerFSM>();
        currentFSM.SetFsmTemplate(fsmTemplate);

        // Deactivated before the renderer is added, so the copied FSM does not run until something
        // activates the object.
        shadowgo.SetActive(false);


        MeshRenderer shadowRenderer = shadowgo.AddComponent<MeshRenderer>();

        Material mat = new Material(Shader.Find("Unlit/AlphaSelfIllumWithFade"));
        mat.name = shadow.name + "_mat";
        mat.mainTexture = shadow;
        // A black tint over the render gives a silhouette, and the camera's transparent background
        // keeps empty areas see-through.
        mat.color = new Color(0, 0, 0, 1);
        shadowRenderer.material = mat;

        MeshFilter mf = shadowgo.AddComponent<MeshFilter>();
        Mesh planeMesh = new Mesh();
        planeMesh.name = shadow.name + "_Mesh";
        Vector3[] Verticies;
        Vector2[] UVs;
        Vector2 size = new Vector2(width, height);

        UVs = new Vector2[]{
		new Vector2 (0, 0),
		new Vector2 (0, 1),
		new Vector2 (1, 1),
		new Vector2 (1, 0)
		};

        // A quad centered on the origin, with corners ordered bottom-left, top-left, top-right and
        // bottom-right to match the UVs.
        Verticies = new Vector3[]
        {
        -size / 2,
        new Vector2(-size.x / 2, size.y / 2),
        size / 2,
        new Vector2 (size.x / 2, -size.y / 2)
        };

        for (int i = 0; i < 4; i++)
        {
            // Shifts the quad from the pivot to the center of the measured bounds.
            Verticies[i] += b.center - transform.position;
        }

        // Both triangles wind clockwise when seen from -Z, so the quad faces the side the camera
        // rendered from.
        int[] Tris = { 0, 1, 2, 0, 2, 3 };
        planeMesh.vertices = Verticies;
        planeMesh.uv = UVs;
        planeMesh.triangles = Tris;
        mf.mesh = planeMesh;
    }

    void Update()
    {
        framesSinceStart++;
        // The camera survives 51 updates; after that, the component removes the camera and then
        // itself.
        if (framesSinceStart > 50)
        {
            Destroy(go);
            Destroy(transform.GetComponent<RM_RenderTexture>());
        }
    }
}
