/*
 * Builds one node of a cascading drop-down menu tree, where the parentless root is the item the
 * user clicks to open the menu and each child's submenu opens as a column to the right of it.
 * Callers run calculateDimensions after names change to size the labels. They then run update on
 * the root to lay out every rectangle, render to draw the tree, and updateInput with a click
 * position to hit-test it. A hit opens or closes submenus by switching visibility flags. On a
 * leaf, the hit runs the stored console command and then the selection delegate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GrDropDownMenuItem
{
    // ---------------------------------------------------
    // Constants.
    // ---------------------------------------------------
    private const float kBorderSize  = 8;
    /// <summary>
    /// The spacing plus the square arrow size, 22 pixels in all, is added to the label width only
    /// for items that have children.
    /// </summary>
    private const float kArrowSpacing = 10;
    private const float kArrowSize = 12;
    
    // ---------------------------------------------------
    // Delegates.
    // ---------------------------------------------------
    public delegate void SelectionDelegate(GrDropDownMenuItem item);
    
    // ---------------------------------------------------
    // State.
    // ---------------------------------------------------
    private Rect                      mRect;
    /// <summary>
    /// Null only for the root; selected and render use that to tell the root apart from items
    /// inside a submenu.
    /// </summary>
    private GrDropDownMenuItem        mParent;
    /// <summary>
    /// Items of the submenu this item opens, in display order from top to bottom; the order also
    /// decides which hit wins first in updateInput.
    /// </summary>
    private List< GrDropDownMenuItem > mChildren;
    private string                     mName;
    private bool                       mIsVisible;
    /// <summary>
    /// Set by setName; calculateDimensions recomputes mLabelSize only while this is true.
    /// </summary>
    private bool                       mIsDirty;
    /// <summary>
    /// Console command that selected runs when this item is a leaf; mMethodArgs is only stored and
    /// returned.
    /// </summary>
    private string                     mMethodName;
    private string                     mMethodArgs;
    /// <summary>
    /// Preferred size including borders and arrow room; update takes the height as the rect height,
    /// but the width used for layout is the widest sibling's.
    /// </summary>
    private Vector2                    mLabelSize;
    private Texture2D                  mArrowTexture;

    // ---------------------------------------------------
    // Constructor.
    // ---------------------------------------------------
    public GrDropDownMenuItem()
    {
        mRect       = new Rect();
        mParent     = null;
        mChildren   = new List< GrDropDownMenuItem >();
        mIsVisible  = true;
        // Loaded once per item; the as cast yields null if the resource is absent or is not a
        // texture.
        mArrowTexture = Resources.Load("Core/Misc/Textures/Arrow", typeof(Texture2D)) as Texture2D;
    }

    // ---------------------------------------------------
    // Calculate dimensions.
    // ---------------------------------------------------
    public void calculateDimensions()
    {
        if(mIsDirty == true)
        {
            // Width is the renderer's measured text width and height a fixed 16-pixel line; with
            // borders, a 60-pixel name gives 76 by 32, or 98 by 32 once the item has children.
            mLabelSize.x = GrSingleton< GrRenderer >.instance.calculateWidth(mName);
            mLabelSize.y = 16;
        
            mLabelSize.y += kBorderSize * 2;
            mLabelSize.x += kBorderSize * 2;
            
            if(mChildren.Count > 0)
            {
                mLabelSize.x += kArrowSpacing + kArrowSize;
            }
        }
            
        // Children are visited even when this item is clean, so calling this on the root resizes a
        // renamed item anywhere in the tree.
        foreach(GrDropDownMenuItem child in mChildren)
        {
            child.calculateDimensions();
        }
    }

    // ---------------------------------------------------
    // Update inputs.
    // ---------------------------------------------------
    public bool updateInput(Vector2 pressedPosition, SelectionDelegate selectionDelegate)
    {
        // A hidden item blocks hits on itself and on its whole subtree, so clicks only reach menus
        // that are open.
        if(mIsVisible == false)
        {
            return false;
        }

        // The item's own rect is tested before its children; the first hit in depth-first order is
        // consumed and ends the search with true.
        if(mRect.Contains(pressedPosition) == true)
        {
            selected(selectionDelegate);
            return true;
        }
        
        // Otherwise, fall through to the children.
        foreach(GrDropDownMenuItem child in mChildren)
        {
            if(true == child.updateInput(pressedPosition, selectionDelegate))
            {
                return true;
            }
        }
       
        return false;
    }

    // ---------------------------------------------------
    // Update.
    // ---------------------------------------------------
    public void update(float parentX, float parentY, float width)
    {
        // Item position.
        mRect.x = parentX;
        mRect.y = parentY;      
        // The caller imposes the width so that a whole column lines up; the height comes from this
        // item's own label.
        mRect.width = width;
        mRect.height = mLabelSize.y;

        // The parent position is the x component at the right
        // of the parent item.
        float childX = mRect.x + mRect.width;
        // Children open as a column to the right, with the top of the column aligned to this item.
        float childY = mRect.y;

        // Calculate the max child width so they are all
        // the same size.
        float maxChildWidth = 0;
        // Label sizes must already be computed by calculateDimensions, because the widest child
        // label sets the width of every child.
        foreach(GrDropDownMenuItem child in mChildren)
        {
            if(maxChildWidth < child.mLabelSize.x)
            {
                maxChildWidth = child.mLabelSize.x;
            }
        }

        // Update the children.
        foreach(GrDropDownMenuItem child in mChildren)
        {
            // Children stack downward by label height; with this item at (0,0), 100 wide, and
            // child widths 76 and 98, both children get width 98 and land at (100,0) and (100,32).
            child.update(childX, childY, maxChildWidth);   
            childY += child.mLabelSize.y;
        }
    }

    // ---------------------------------------------------
    // Get children.
    // ---------------------------------------------------
    public GrDropDownMenuItem getChildByIndex(int index)
    {
        // Uses the List indexer, so an index outside 0 to getChildCount()-1 throws
        // ArgumentOutOfRangeException.
        return mChildren[index];
    }

    // ---------------------------------------------------
    // Render.
    // ---------------------------------------------------
    public void render(Vector2 localCursorPos)
    {
        if(mIsVisible == false)
        {
            return;
        }
        
        // Only render if this is the first item, otherwise
        // we inherit this from the parent.
        bool debug = false;
        // Items inside submenus always draw; the root draws only while its menu is open, meaning
        // its first child is visible, because children are shown and hidden together.
        if(true == debug || mParent != null || (mChildren.Count > 0 && mChildren[0].isVisible() == true))
        {
            GrRenderer render = GrSingleton< GrRenderer >.getInstance();
 
            Color backgroundColour = new Color(0.2f, 0.2f, 0.5f, 0.5f);
            // Hover takes precedence over the brighter open-submenu colour; otherwise the default
            // colour stays.
            if(true == mRect.Contains(localCursorPos))
            {
                backgroundColour = new Color(0.5f, 0.6f, 1, 0.5f);
            }
            else if(mChildren.Count > 0 && mChildren[0].isVisible() == true)
            {
                backgroundColour = new Color(0.4f, 0.4f, 1.0f, 0.5f);
            }
            
            // The background is inset 2 pixels on each side, which leaves a 2-pixel frame for the
            // bevel strips drawn next.
            Rect backgroundRect = new Rect(mRect);
            backgroundRect.x        += 2;
            backgroundRect.y        += 2;
            backgroundRect.width    -= 4;
            backgroundRect.height   -= 4; 
            render.rect2d(backgroundRect, backgroundColour);
            
            // Draw the background.
            float darkenFactor = 0.8f;
            float lightenFactor = 1.2f;    
            Color darkColour  = new Color(backgroundColour.r * darkenFactor,  backgroundColour.g * darkenFactor,  backgroundColour.b * darkenFactor,  backgroundColour.a);
            Color lightColour = new Color(backgroundColour.r * lightenFactor, backgroundColour.g * lightenFactor, backgroundColour.b * lightenFactor, backgroundColour.a); // Light on top and left. 
            // Bevel: the top and left strips use the colour scaled by 1.2 and the right and bottom
            // strips the colour scaled by 0.8, with alpha kept; the strips are sized so they do
            // not overlap at the corners.
            render.rect2d(new Rect(mRect.x, mRect.y, mRect.width-2, 2),                         lightColour);
            render.rect2d(new Rect(mRect.x, mRect.y+2, 2, mRect.height-4),                      lightColour);
            render.rect2d(new Rect(mRect.x+mRect.width-2, mRect.y, 2, mRect.height),             darkColour );
            render.rect2d(new Rect(mRect.x, mRect.y+mRect.height-2, mRect.width-2, 2),           darkColour );           
            
            // Draw the text.
            Rect textRect = new Rect(mRect);
            textRect.x += kBorderSize;
            textRect.y += kBorderSize + 1; // Nudge the text down one pixel.
            
            GrSingleton< GrRenderer >.instance.text2d(textRect, mName);
            
            // If the item has associated children draw an arrow.
            if(mChildren.Count > 0)
            {
                Rect arrowRect = new Rect();
                // The arrow sits kBorderSize in from the right edge and is centred vertically, so
                // in a 32-pixel-high item it starts 10 pixels below the top.
                arrowRect.x = mRect.x + mRect.width - kArrowSize - kBorderSize;
                arrowRect.y = mRect.y + (mRect.height - kArrowSize)/2.0f;
                arrowRect.width = kArrowSize;
                arrowRect.height = kArrowSize;

                render.texture2d(arrowRect, mArrowTexture);
            }
        }
        
        // Children recurse even when this item drew nothing; hidden children return at once.
        foreach(GrDropDownMenuItem child in mChildren)
        {
            child.render(localCursorPos);
        }
    }
    
    
    // ---------------------------------------------------
    // Parent heirarchy.
    // ---------------------------------------------------
    public GrDropDownMenuItem getParent()
    {
        return mParent;
    }
    
    public void addChild(GrDropDownMenuItem item)
    {
        if(item != null)
        {
            mChildren.Add(item);
            // Sets the back-link that selected uses to close sibling submenus; a null item is
            // ignored.
            item.mParent = this;
        }
    }
    
    public int getChildCount()
    {
        return mChildren.Count;
    }

    // ---------------------------------------------------
    // Mutators.
    // ---------------------------------------------------
    public void setName(string name)
    {
        mName = name;
        mIsDirty = true;
    }

    public string getName()
    {
        return mName;
    }

    public void setChildrenVisible(bool value)
    {
        // Only direct children change; deeper items keep their own flags but stay unreachable and
        // undrawn while an ancestor is hidden.
        foreach(GrDropDownMenuItem child in mChildren)
        {
            child.setVisible(value);
        }
    }

    public void setVisible(bool flag)
    {
        mIsVisible = flag;
    }

    public bool isVisible()
    {
        return mIsVisible;
    }

    public void setCallbackFunc(string methodName)
    {
        mMethodName = methodName;
    }
    
    public string getCallbackFunc()
    {
        return mMethodName;
    }
    
    public void setCallbackFuncArgs(string args)
    {
        mMethodArgs = args;
    }
    
    public string getCallbackFuncArgs()
    {
        return mMethodArgs;
    }

    // ---------------------------------------------------
    // Private methods.
    // ---------------------------------------------------
    private void selected(SelectionDelegate selectionDelegate)
    {
        // Clicking the root while its menu is open closes the menu, so the root acts as a toggle.
        if(getParent() == null && getChildCount() > 0 && getChildByIndex(0).isVisible() == true)
        {
            setChildrenVisible(false);
            return;
        }
        
        // Opening this item's submenu also collapses its children's submenus, so a menu always
        // opens exactly one level deep.
        for (int i = 0; i < getChildCount(); i++)
        {
            GrDropDownMenuItem child = getChildByIndex(i);
            child.setVisible(true);
            child.setChildrenVisible(false);
        }


        GrDropDownMenuItem parent = getParent();
        // Among siblings only this item keeps an open submenu; the children of every other sibling
        // are hidden, which closes any submenu open beside it.
        if(parent != null)
        {
            int count = parent.getChildCount();
            for(int i = 0; i < count; i++)
            {
                GrDropDownMenuItem child = parent.getChildByIndex(i);
                if(this == child)
                {    
                    child.setChildrenVisible(true);
                }
                else
                {
                    child.setChildrenVisible(false);
                }

            }
        }

        // Only leaves act: the stored command goes to the console first, and then the optional
        // delegate receives this item.
        if(getChildCount() == 0)
        {
            GrSingleton< GrConsole >.getInstance().runCommand(getCallbackFunc());
            
            if(selectionDelegate != null)
            {
                selectionDelegate(this);
            }
        }
    }
}
