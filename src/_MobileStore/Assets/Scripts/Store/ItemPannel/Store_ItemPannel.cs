/*
 * Runs one entry of a store list. It fills the entry's labels, swaps in a purchase or equip button
 * that matches the cost type, and slides a back info panel out or in when the info toggle changes.
 * Expansion is shared with an UpdateShiftingList: in Start each item takes a distinct ID, it
 * claims activeItem when it opens, and Update closes it once another item becomes active. The
 * slide is driven by BackPanelToggle, which calls itself again through Invoke until animTime
 * reaches 1. While that runs, the list's count is kept raised.
 */
using UnityEngine;

public class Store_ItemPannel : MonoBehaviour 
{
	public delegate void BackPanelSetup( Store_BackInfoPanel backPanel );
	public delegate void OnFocusChanged( bool opening, bool listFocus );
	
	public    new AnimationCurve  bounceCurve;
	/// <summary>
	/// Sets how long the slide takes: each step adds fixedDeltaTime/rate to animTime. With 0.75 and
	/// a 0.02 step, the slide takes about 38 steps.
	/// </summary>
	public    float         rate = 0.75f;
	public    float         expandSize = -124f;
	/// <summary>
	/// Indexed by the ordinal of eStatusColor. getStatusColor returns white when the array is
	/// missing or too short.
	/// </summary>
	public    Color[]       statusColor;
	public    SpriteText    nameField;
	public    SpriteText    statField;
    public	  SpriteText	levelField;
	public    UISprite      expandWidget;
	public    GameObject    salePrefab;
	public    GameObject    saleField;
	public    UIButton      actButton;
	public    UIButton[]    actionButtons;
	public    GameObject    sampleIcon;
	public    Store_BackInfoPanel backPannelSource;
	public    UIStateToggleBtn    infoToggleBtn;
	public    Transform           locked;
	public    Transform           buttonAttach;
	public    UIButton 		softButton;
	public    UIButton 		hardButton;
	public    UIButton 		equipButton;
	
	private   string        descText = "NO INFO";
	[HideInInspector]
	public    bool          mExpandOnStart = false;
	public    bool          expandOnStart
	{
		get{ return mExpandOnStart;}
		set{ mExpandOnStart = value;}
	}
	
	public    BackPanelSetup backPanelSetupDelegate;
	public    OnFocusChanged     onFocusChanged;
	
	public enum eStatusColor
	{
		Purchased,
		Available,
		Unavailable,
		Sale,
		Special,
	}
	
	public enum ButtonType
	{
		None,
		Cash,
		Coin,
		Equip
	}
	
	/// <summary>
	/// None means no actButton is instantiated. setButtonType compares against this value to skip
	/// rebuilding the button.
	/// </summary>
	private ButtonType mButtonType = ButtonType.None;
	private int costValue;
	/// <summary>
	/// A value of 0 means coin; any other value means cash.
	/// </summary>
	private int costTypeValue;
	private string costType;
	private Store_BackInfoPanel backPannel;
	private int myID;
	private string itemFullId = null;
	
	private bool mDisableToggle = false;
	
	//atached
	public void setNameText( string newString )
	{
		nameField.text = newString;
		nameField.Text = newString;
	}
	
	public void setItemFullId( string fullId )
	{
		itemFullId = fullId;
	}
	
	public ButtonType buttonType
	{
		get
		{ 
			return mButtonType;
		}
	}
	
	/// <summary>
	/// The status argument does not change the result; the label is rebuilt from the stored type
	/// and cost. If setCost was never called, both are 0, which gives a coin button showing "0".
	/// </summary>
	public void setCostStatus( int status )
	{
		setCost( costTypeValue, costValue );
	}
	
	public void setCost( int type, int cost )
	{
		costValue = cost;
		costTypeValue = type;
		if ( type == 0 )
		{
			costType =  Globals.sCoinCharacter;
		}
		else
		{
			costType =  Globals.sCashCharacter;
		}
		// Must run before the text is set, because it may destroy actButton and instantiate a new
		// one.
		setButtonType( type == 0 ? ButtonType.Coin : ButtonType.Cash  );
		actButton.Text = costType + cost.ToString();
	}
	
	public void setActionText( string newString )
	{
		setButtonType( ButtonType.Equip );
		actButton.Text = newString;
	}

	public void setDescText( string newString )
	{
		descText = newString;
	}
	
	public void setStatText( string newString )
	{
		statField.text = newString;
		statField.Text = newString;
	}
	
	public void setStatText( string newString, eStatusColor color )
	{
		setStatText( newString );
	}
	
	/// <summary>
	/// A null string removes the sale badge. Any other string reuses the badge or makes it once
	/// from salePrefab as a child at local z -10.5, then writes the text.
	/// </summary>
	public void setSaleText( string newString )
	{
		if ( newString == null )
		{
			if ( saleField != null )
			{
				Destroy( saleField );	
				saleField = null;
			}
		}
		else
		{
			if ( saleField == null ) 
			{
				saleField = Instantiate( salePrefab ) as GameObject;
				saleField.transform.parent = transform;
				saleField.transform.localPosition = Vector3.forward*-10.5f;
			}
			saleField.GetComponentInChildren<SpriteText>().Text = newString;
		}	
	}
	
	public void clearSale()
	{
		if ( saleField != null )
		{
			Destroy( saleField );	
			saleField = null;
		}
	}
	
	public void setLevelText( string newString )
	{
		if ( levelField != null )
		{
			levelField.Text = newString;	
		}	
	}
	
	public Color getStatusColor( eStatusColor status )
	{
		if (( statusColor != null ) && ((int)status < statusColor.Length ))
		{
			return statusColor[(int)status];
		}
		return Color.white;
	}
	
	public void enableLockIcon( bool b )
	{
		if ( locked != null )
		{
			locked.gameObject.SetActiveRecursively( b );	
		}
	}
	
	/// <summary>
	/// Detaches the action buttons from their container and destroys the instantiated button. It
	/// then resets the type to None, so the next setButtonType builds a fresh button.
	/// </summary>
	public void clearButtons()
	{
		if ( actionButtons != null )
		{
			UIStoreListItemContainer container = gameObject.GetComponent<UIStoreListItemContainer>();
			foreach( UIButton spr in actionButtons )
			{
				spr.Container = null;
			}
		}
		
		actionButtons = null;
		
		if ( actButton != null )
		{
			Destroy( actButton.gameObject );
			actButton = null;
			mButtonType = ButtonType.None;
		}
	}
	
	public UIButton[] setButtonType( ButtonType type  )
	{
		// Asking for the current type returns the existing array and instantiates nothing.
		if ( mButtonType == type )
		{
			return actionButtons; // already is;	
		}
		clearButtons();
		
		switch ( type)
		{
			case ButtonType.Cash:
				actButton = Instantiate( hardButton ) as UIButton;
				break;
			case ButtonType.Coin:
				actButton = Instantiate( softButton ) as UIButton;
				break;
			case ButtonType.Equip:
				actButton = Instantiate( equipButton ) as UIButton;
				break;
			default:
				break;
		}
		
		// For None, clearButtons has already run and nothing was created, so the type stays None
		// and null is returned.
		if ( actButton == null )
		{
			return null;
		}
		
		mButtonType = type;
		
		actButton.transform.parent = buttonAttach;
		
		actButton.transform.localPosition = Vector3.zero;
		actButton.name = "ActionButton";
		// Collects every UIButton in the prefab, nested ones included. Each is registered under
		// "name_itemFullId", so setItemFullId should run first, and each is routed to
		// onButtonPressed.
		actionButtons = actButton.GetComponentsInChildren<UIButton>();
		for (int i = 0; i < actionButtons.Length; ++i)
		{
			UIButton btn = actionButtons[i];
			GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo( btn.name + "_" + itemFullId, btn.transform.position, btn.width, btn.height, btn.gameObject );
			btn.setDelegate( onButtonPressed, string.Empty );
		}
		
		// rebind for input buffering	
		UIStoreListItemContainer container = gameObject.GetComponent<UIStoreListItemContainer>();
		foreach( UIButton spr in actionButtons )
		{
			spr.Container = container;
		}
		
		return actionButtons;
	}
	
	public void setActionEnabled( bool b )
	{
		if ( actButton != null )
		{
			actButton.controlIsEnabled = b;
		}
	}
	
	/// <summary>
	/// Unlike setActionEnabled, there is no null check, so a button must already exist from setCost
	/// or setActionText.
	/// </summary>
	public void setActionVisuallyDisabled( bool disabled )
	{
        actButton.SetVisualStateOverride(disabled ? UIButton.CONTROL_STATE.DISABLED : (UIButton.CONTROL_STATE)(-1));
	}
	
	// Actions
	
	public void onButtonPressed( UIButton button, string param )
	{
		if( button != null )
		{
			GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = button.name;
		}
	}
	
	public Store_BackInfoPanel getBackPanel()
	{
		return backPannel;
	}
	
	// Unity Fuctions
	void Awake()
	{
	}
	
	/// <summary>
	/// Needs infoToggleBtn and an UpdateShiftingList in the scene. Reading and incrementing
	/// nextUniqueID gives each item a different myID.
	/// </summary>
	void Start ()
	{
		mDisableToggle = false;
		infoToggleBtn.AddValueChangedDelegate( ToggleInfoEvent );
		listAnim = FindObjectOfType(typeof(UpdateShiftingList)) as UpdateShiftingList;
		myID = listAnim.nextUniqueID;
		listAnim.nextUniqueID++;
		if ( expandOnStart )
		{
			expandOnStart = false;
			Invoke( "pressToggle", 1.0f );
		}
    }

	// Update is called once per frame
	void Update () 
	{
		// Flips the toggle of an expanded item once another item holds activeItem.
		if( listAnim.activeItem != myID && expand )
		{
			infoToggleBtn.ToggleState();
		}
		if ( expandOnStart )
		{
			expandOnStart = false;
			Invoke( "pressToggle", 1.0f );
		}
	}

	/// <summary>
	/// Called by name through Invoke. It does nothing while the object is inactive.
	/// </summary>
	void pressToggle()
	{
		if ( !gameObject.active )
		{
			return;
		}
		
		if ( infoToggleBtn != null )
		{
			infoToggleBtn.ToggleState();
		}
	}
	
	/// <summary>
	/// Performs one step of the slide and creates the panel first if needed. The y position is
	/// startPos plus curve(animTime) times (endPos - startPos). For example, opening from 0 to -124
	/// with a curve value of 0.5 gives y -62.
	/// </summary>
	void BackPanelToggle()
	{	
		if( backPannel == null )
		{
			BackPannelCreate();
			if ( backPannel == null )
			{
				return;
			}
		}
		
		animTime += Time.fixedDeltaTime / rate;
		backPannel.transform.localPosition	= ( startPos + bounceCurve.Evaluate(animTime) * ( endPos - startPos ) ) * Vector3.up;
		// The y scale grows with how far the panel has slid. Fully open at -124 it is 1 +
		// (-124/-265), about 1.47.
		infoToggleBtn.transform.localScale  = ( backPannel.transform.localPosition.y )/expandSize * Vector3.up * (expandSize/-265f) + Vector3.one;
		// The expand arrow turns in step with the slide, reaching -90 degrees when y equals
		// expandSize.
		expandWidget.transform.localEulerAngles = ( backPannel.transform.localPosition.y )/expandSize * -90.0f * Vector3.forward;
		
		// Schedules the next step one fixed timestep later. While the tutorial is active in the
		// front end, the reticle stays hidden during the slide.
		if( animTime < 1 )
		{
			Invoke( "BackPanelToggle", Time.fixedDeltaTime );
			
            if ( GrSingleton<GrTutorialManager>.instance.active == true && (Globals.sGameMode == Globals.EGameMode.FrontEnd))
            {
                GrSingleton<GrTutorialManager>.instance.CurrentTutorial.HideReticle = true;
            }
		}
		else
		{
			// The final step undoes the count increment made in ToggleInfoEvent. It sets done so
			// that the next toggle may start a new chain.
			listAnim.count--;
			done = true;
			if ( !expand )
			{
				Destroy( backPannel.gameObject );
				backPannel = null;
			}

            // After a collapse backPannel is already null, so the upgrade button is registered
            // only when the panel ends open.
            Store_BackInfoPanelGun gunPanel = backPannel as Store_BackInfoPanelGun;
            if (gunPanel != null)
            {
                UIButton gunPanelButton = gunPanel.UpgradeButton;
                GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(gunPanelButton.name, gunPanelButton.transform.position, gunPanelButton.width, gunPanelButton.height, gunPanelButton.gameObject);
            }
		
            if ( GrSingleton<GrTutorialManager>.instance.active == true && (Globals.sGameMode == Globals.EGameMode.FrontEnd))
            {
                GrSingleton<GrTutorialManager>.instance.CurrentTutorial.HideReticle = false;
            }
        }
	}
	/// <summary>
	/// Sets the slide target from the toggle state: StateNum 0 closes to 0, any other value opens
	/// to expandSize, claims activeItem and scrolls the list.
	/// </summary>
	void ToggleInfoEvent( IUIObject obj )
	{
		if ( mDisableToggle ) return;
		if ( obj == ((IUIObject) infoToggleBtn ))		// I hope this is faster then a toggle btn type check
		{
			if ( backPannel == null )
			{
				BackPannelCreate();
				if ( backPannel == null )
				{
					return;
				}
			}
			
			// The slide starts from the panel's current y, so toggling mid-slide reverses from
			// where the panel is.
			startPos = backPannel.transform.localPosition.y;
			if( infoToggleBtn.StateNum == 0 )
			{
				endPos   = 0.0f;
				expand   = false;
			}
			else
			{
				endPos   = expandSize;
				expand   = true;	
				listAnim.activeItem = myID;
				listAnim.ScrollToOpen( gameObject.GetComponent<UIListItemContainer>() );
			}
			
			if ( onFocusChanged != null )
			{
				onFocusChanged( expand, listAnim.activeItem == myID );	
			}
			
			// Resetting animTime restarts the curve. A new chain starts only if done, so at most
			// one Invoke chain runs at a time.
			animTime = 0.0f;
			if( done == true )
			{
				listAnim.count++;
				BackPanelToggle();
				done = false;
			}
			
			// Continue tutorial
			string buttonName = infoToggleBtn.name + "_" + itemFullId;
			GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = buttonName;
			// When this toggle is the tutorial's current button, further toggles are ignored until
			// ClearState runs.
			if( GrSingleton<GrTutorialManager>.exists() && GrSingleton<GrTutorialManager>.instance.active == true && buttonName == GrSingleton<GrTutorialManager>.instance.CurrentTutorial.CurrentButton )
			{
				mDisableToggle = true;	
			}
		}	
	}
	
	/// <summary>
	/// Makes the panel as a child at local (0,0,1), copies descText into it, then lets
	/// backPanelSetupDelegate add item-specific setup. With no source, backPannel stays null and
	/// callers return early.
	/// </summary>
	void BackPannelCreate()
	{
		if ( backPannelSource == null ) // need to set it in the inspector. 
		{
			return;	
		}
		backPannel = Instantiate( backPannelSource, Vector3.zero, Quaternion.identity )as Store_BackInfoPanel;
		backPannel.transform.parent =  transform;
		backPannel.transform.localPosition = Vector3.forward;
		if (  backPannel.descField != null )
		{
			backPannel.descField.Text = descText;
		}
		if ( backPanelSetupDelegate != null )
		{
			backPanelSetupDelegate( backPannel );		
		}
	}

	/// <summary>
	/// Unregisters the buttons from the on-screen info, resets the expand flags, releases
	/// activeItem and returns the toggle to state 0 with scale (1,1,0). CancelInvoke stops any
	/// pending pressToggle or slide step.
	/// </summary>
	public void ClearState()
	{
		if( actionButtons != null )
		{
			for (int i = 0; i < actionButtons.Length; ++i)
			{
				UIButton btn = actionButtons[i];
				if( btn != null )
				{
					GrSingleton<GrOnScreenButtonInfo>.instance.removeButtonInfo( btn.gameObject );
				}
			}
		}
		if( infoToggleBtn != null )
		{
			GrSingleton<GrOnScreenButtonInfo>.instance.removeButtonInfo( infoToggleBtn.gameObject );
		}

		// Any toggle callback raised by SetToggleState is ignored while this flag is set, and
		// input is re-enabled afterwards.
		mDisableToggle = true;
		expandOnStart = false;
		done = true;
		expand = false;
		if( listAnim != null )
		{
			listAnim.activeItem = 0;
		}
		if( infoToggleBtn != null )
		{
			infoToggleBtn.SetToggleState( 0 );
			infoToggleBtn.transform.localScale = Vector3.up + Vector3.right;
		}
		mDisableToggle = false;
		if ( backPannel != null )
		{
			Destroy( backPannel.gameObject );
			backPannel = null;
		}

		CancelInvoke();
	}
	
	/** NOT SYNCED */
	private float startPos;
	private float endPos;
	private float animTime = 0.0f;
	private bool expand   = false;
	
	private UpdateShiftingList listAnim;
    /// <summary>
    /// True when no BackPanelToggle chain is pending.
    /// </summary>
    private bool done = true;
}
