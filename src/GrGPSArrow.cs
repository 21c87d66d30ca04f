/*
 * Points a heading arrow, and sometimes an on-screen pointer, at the target animal nearest to
 * where the active game camera looks. On each update while active, it flattens the camera forward
 * vector and each camera-to-animal vector onto the horizontal plane. It picks the animal with the
 * largest dot product, which is the smallest horizontal angle, and eases the arrow's yaw toward
 * that signed angle. When the animal is near the field of view, it also places the pointer above
 * the animal's screen position. Both objects start hidden, update does nothing until
 * setActive(true), and the arrow turns itself off when no animal qualifies.
 */
using UnityEngine;

public class GrGPSArrow
{
    private GrGameObject mGameObject;
    private GrGameObject mPointArrow;
    private bool mActive;
    private float mArrowAngle;

    //--------------------------------------------------------------------------------
    public GrGPSArrow()
    {
        mGameObject = GrSingleton<GrGameObjectFactory>.getInstance().createGameObject("GPS_Arrow");
        mPointArrow = GrSingleton<GrGameObjectFactory>.getInstance().createGameObject("Pointer_Arrow");

        // The arrow sits at a fixed height with a 15 degree tilt; update keeps the same 15 degree
        // pitch and only changes the yaw.
        mGameObject.setPosition(new Vector3(0, 260.0f, 0));
        mGameObject.setRotation(Quaternion.Euler(15.0f, 0, 0));
        mPointArrow.setActive(false);
        mGameObject.setActive(false);
    }

    //--------------------------------------------------------------------------------
    public void update(float deltaTime, GrAnimal[] targetAnimals, Camera renderCamera)
    {
        if (mActive)
        {
            GrGameCamera camera = GrSingleton<GrCameraManager>.instance.getActive() as GrGameCamera;

            Vector3 camDirection = camera.getDirection();

            camDirection.y = 0;
            camDirection.Normalize();

            float maxDotProd = float.MinValue;

            int animalId = -1;

            for (int i = 0; i < targetAnimals.Length; ++i)
            {
                Vector3 animalDir = targetAnimals[i].position - camera.position;
                // Animals nearer than 8 units are skipped, so an animal at the camera cannot win
                // the search; if every animal is skipped, animalId stays -1.
                if (animalDir.magnitude < 8) continue;
                
                animalDir.y = 0;
                animalDir.Normalize();

                // Both vectors are unit length, so the dot product is the cosine of the angle
                // between them, and the largest value is the animal most nearly straight ahead.
                float dotProd = Vector3.Dot(camDirection, animalDir);

                if (dotProd > maxDotProd )
                {
                    animalId = i;
                    maxDotProd = dotProd;
                }
            }

            if (animalId != -1)
            {
                Vector3 animalDir = targetAnimals[animalId].position - camera.position;
                animalDir.y = 0;

                animalDir.Normalize();

                Vector3 axis = Vector3.Cross(animalDir, camDirection);
                float angle = Vector3.Angle(animalDir, camDirection);

                // The y of the cross product gives the side. For camera forward (0,0,1) and an
                // animal to the left at (-1,0,0), it is 1, so the angle turns negative and the yaw
                // swings left; an animal to the right gives -1 and a positive angle.
                if (axis.y > 0)
                {
                    angle *= -1;

                    // Each call moves the yaw one thirtieth of the remaining gap, not scaled by
                    // deltaTime: easing from 0 toward 60, the arrow reads 2 after one call and
                    // about 3.9 after two.
                    mArrowAngle += (angle - mArrowAngle) / 30;
                }
                else
                {
                    mArrowAngle += (angle - mArrowAngle) / 30;
                }


                mGameObject.setRotation(Quaternion.Euler(15.0f, mArrowAngle, 0));


                // With a 60 degree field of view, the pointer shows for targets within 40 degrees
                // of the camera heading.
                if (Mathf.Abs(angle) < camera.fieldOfView / 2 + 10)
                {
                    Vector3 screenPoint = camera.getWorldToScreenPoint(targetAnimals[animalId].position);

                    screenPoint.y += 1;

                    // Dividing by the screen size gives viewport coordinates, which are then
                    // mapped into renderCamera's world space; the pointer is drawn there at depth
                    // 1 and lifted 130 units above the target.
                    screenPoint = renderCamera.ViewportToWorldPoint(new Vector3(screenPoint.x / Screen.width, (screenPoint.y) / Screen.height, 0.0f));
                    screenPoint.z = 1f;
                    screenPoint.y += 130;

                    mPointArrow.setPosition(screenPoint);

                    if (!mPointArrow.gameObject.active)
                        mPointArrow.setActive(true);
                }
                else
                {
                    mPointArrow.setActive(false);
                }

            }
            else
            {
                this.setActive(false);
            }
        }
    }

    //--------------------------------------------------------------------------------
    public void destroy ()
    {
        if (mGameObject != null)
        {
            mGameObject.destroy();
        }
    }

    //--------------------------------------------------------------------------------
    public void setObjectsParent( GameObject root )
    {
        // Both objects take the root's layer as well as its parent, so whatever renders that layer
        // draws them.
        mGameObject.setTransformParent(root.transform);
        mPointArrow.setTransformParent(root.transform);
        mGameObject.gameObject.layer = root.layer;
        mPointArrow.gameObject.layer = root.layer;
    }

    //--------------------------------------------------------------------------------
    public void setActive(bool active)
    {
        mActive = active;

        mGameObject.setActive(mActive);
        // The pointer is always hidden here; only update shows it again.
        mPointArrow.setActive(false); 
    }
    //--------------------------------------------------------------------------------
    public GrGameObject grGameObject
    {
        get { return mGameObject; }
    }
}
