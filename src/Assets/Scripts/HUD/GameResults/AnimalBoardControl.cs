using UnityEngine;

// The results board of the hunted animals: up to four plaques.
public class AnimalBoardControl : MonoBehaviour
{
    public AnimalPlaqueControl[] Animals = new AnimalPlaqueControl[4];

    // plaque positions for 1, 2, 3 and 4 plaques, four slots each
    public Vector3[] positions = layout(130.0f);

    private static Vector3[] layout(float spacing)
    {
        Vector3[] result = new Vector3[16];
        for (int count = 1; count <= 4; count++)
        {
            for (int i = 0; i < count; i++)
            {
                result[(count - 1) * 4 + i] = new Vector3((i - (count - 1) * 0.5f) * spacing, 0.0f, 0.0f);
            }
        }
        return result;
    }
}
