/*
 * Builds three random batches of camera-facing quads on Start and hands them out in rotation to
 * child GrParticleBox objects. Those children also read its public speed, height and visibility
 * settings every frame. Each mesh holds numberOfParticle quads, each with four vertices and two
 * triangles, so 100 particles give 400 vertices and 600 indices.
 */
using UnityEngine;

public class GrParticleManager : MonoBehaviour
{
    private int mMeshIndex;
    private Mesh[] mRainMesh;

    public int numberOfParticle = 100;
    public float minimumHeight;
    public float areaHeight = 10f;
    public float areaLength = 30f;
    public float areaWidth = 20f;
    public float fallingSpeedX = 2f;
    public float fallingSpeedY = 20f;
    public float particleSize = 0.5f;
    public float flakeRandom = 0.5f;
    public float initialHeight = 15f;
    public float inclination = 2f;
    public bool squareSizeParticle;
    public bool visible = true;

    // Use this for initialization
    void Start()
    {
        // Boxes cycle through these three meshes, so every third box shares the same layout.
        mRainMesh = new Mesh[3];
        mRainMesh[0] = CreateRainMesh();
        mRainMesh[1] = CreateRainMesh();
        mRainMesh[2] = CreateRainMesh();
    }

    Mesh CreateRainMesh()
    {

        Mesh mesh = new Mesh();

        // Quads are built from the main camera's axes at creation time, so they face the camera as
        // it was on Start; later camera rotation does not rebuild them.
        Vector3 up = Camera.mainCamera.transform.up;
        Vector3 right = Camera.mainCamera.transform.right;
        Vector3 forward = Camera.mainCamera.transform.forward;

        Vector3[] vertices = new Vector3[numberOfParticle * 4];
        Vector2[] uv = new Vector2[numberOfParticle * 4];
        Vector2[] uv2 = new Vector2[numberOfParticle * 4];
        Vector3[] normals = new Vector3[numberOfParticle * 4];
        int[] tris = new int[6 * numberOfParticle];

        Vector3 randPos;
        for (int i = 0; i < numberOfParticle; i++)
        {
            int vertStart = i * 4;
            int trisStart = i * 6;

            // x and z are spread across areaLength centred on zero, and y runs from 0 up to
            // areaHeight.
            randPos.x = areaLength * (Random.value - 0.5f);
            randPos.y = areaHeight * Random.value;
            randPos.z = areaLength * (Random.value - 0.5f);

            // By default each quad is a thin streak: half-height particleSize plus up to
            // flakeRandom, and half-width a tenth of particleSize. With 0.5 and 0.5, that is 0.05
            // half-width and 0.5 to 1.0 half-height. squareSizeParticle sets both halves to
            // particleSize.
            float sideCamera = particleSize + Random.value * flakeRandom;
            float upCamera = particleSize * 0.1f;
            if (squareSizeParticle)
                sideCamera = upCamera = particleSize;

            vertices[vertStart] = randPos - right * upCamera - up * sideCamera;
            vertices[vertStart + 1] = randPos + right * upCamera - up * sideCamera;
            vertices[vertStart + 2] = randPos + right * upCamera + up * sideCamera;
            vertices[vertStart + 3] = randPos - right * upCamera + up * sideCamera;

            normals[vertStart] = forward;
            normals[vertStart + 1] = forward;
            normals[vertStart + 2] = forward;
            normals[vertStart + 3] = forward;

            uv[vertStart] = new Vector2(0.0f, 0.0f);
            uv[vertStart + 1] = new Vector2(1.0f, 0.0f);
            uv[vertStart + 2] = new Vector2(1.0f, 1.0f);
            uv[vertStart + 3] = new Vector2(0.0f, 1.0f);

            // Use second UV channel to store per-vertex data
            uv2[vertStart] = new Vector2(Random.Range(-2, 2) * 4f, Random.Range(-1, 1) * 1f);
            // The other three corners copy the first corner's values, so each quad carries one
            // pair. Its x is -8, -4, 0 or 4 and its y is -1 or 0, because integer Random.Range
            // excludes its maximum.
            uv2[vertStart + 1] = new Vector2(uv2[vertStart].x, uv2[vertStart].y);
            uv2[vertStart + 2] = new Vector2(uv2[vertStart].x, uv2[vertStart].y);
            uv2[vertStart + 3] = new Vector2(uv2[vertStart].x, uv2[vertStart].y);


            // Two triangles, 0-1-2 and 0-2-3, cover each quad; for i = 2 the quad uses vertices 8
            // to 11 and indices 12 to 17.
            tris[trisStart] = vertStart;
            tris[trisStart + 1] = vertStart + 1;
            tris[trisStart + 2] = vertStart + 2;

            tris[trisStart + 3] = vertStart;
            tris[trisStart + 4] = vertStart + 2;
            tris[trisStart + 5] = vertStart + 3;
        }

        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.uv = uv;
        mesh.uv2 = uv2;
        mesh.triangles = tris;
        // Bounds are recomputed after the vertices are set, so culling covers the whole random
        // spread.
        mesh.RecalculateBounds();

        return mesh;
    }

    public Mesh GetPregeneratedMesh()
    {
        // The pre-increment makes the first call return mesh 1, then 2, 0, 1 and so on. mRainMesh
        // is only filled in Start, so this must not be called before then.
        return mRainMesh[++mMeshIndex % mRainMesh.Length];
    }

    // Update is called once per frame
    void Update()
    {
    }
}
