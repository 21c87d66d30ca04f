/*
 * A game mode with no behaviour: every override is empty except processInput, which always returns
 * true.
 */
using UnityEngine;

public class TestMode : GameMode
{
    public TestMode()
    {
    }

    ~TestMode()
    {
    }

    public override void destroy()
    {
    }

    public override void update(float deltaTime)
    {
    }

    public override bool processInput()
    {
        return true;
    }
    
    public override void render3d()
    {
    }

    public override void render2d()
    {
    }
}
