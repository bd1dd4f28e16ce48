/*
 * Shows one cannon's cannonball as a list row. Initialize shows either the buy box with its price
 * when there is no cannonball, or the upgrade box with level stars, current and next damage, and
 * the upgrade cost. Awake wires the buy and upgrade buttons. When gold suffices, each deducts the
 * price, changes the inventory, saves, broadcasts refresh events, re-runs Initialize, pulses the
 * power text and icon, and locks both buttons for half a second; otherwise it broadcasts a
 * store-open event. Initialize must run before any click, since the handlers read cannon and
 * cannonBall.
 */
using UnityEngine;
using UnityEngine.UI;

public class N5UIListItemCannonball : MonoBehaviour
{
    public Image                        imageIconCannonball;
    /// <summary>
    /// Three star images, each covering five levels: 1-5, 6-10 and 11-15.
    /// </summary>
    public Image                        imageLevel1_5;
    public Image                        imageLevel6_10;
    public Image                        imageLevel11_15;

    public Text                         textPower;
    public Button                       buttonBuy;
    
    public GameObject                   rootBuy;
    public Text                         textBuyPrice;

    public Button                       buttonUpgrade;

    public GameObject                   rootUpgrade;    
    public GameObject                   rootUpgradeUpperBox;
    public Text                         textPowerCurrent;
    public Text                         textPowerAfter;
    public Text                         textUpgradePrice;

    ////////////////////////////////////////

    N5Inven.Cannon                      cannon;
    N5Inven.CannonBall                  cannonBall;

    void Awake()
    {
        buttonUpgrade.onClick.AddListener( () =>
        {
            // The cost is indexed by the current level: a level 3 ball pays
            // arrayCannonBallUpgradeCost[3] to reach level 4.
            int price = N5Config.Static.arrayCannonBallUpgradeCost[ cannonBall.level ];
            if( N5Inven.Static.haveGold >= price )
            {
                N5Inven.Static.haveGold -= price;
                cannonBall.level += 1;

                N5Application.Static.SaveGameRecent( );
                N5Application.Static.Save( );
                LsEventListener.Broadcast( "EVENT_REFRESH_UI" );
                LsEventListener.Broadcast( "EVENT_UI_KNIGHT_MANAGE_POWER", cannon.cannonSlot );

                // Re-running Initialize redraws the stars, icon, damage labels and price for the
                // new level.
                Initialize( cannon, cannonBall );                
                N5GameMaster.PlayEffectTextScaleByNGUITween( Vector3.one, textPower, 1.35f, 0f );
                N5GameMaster.PlayEffectTextScaleByNGUITween( Vector3.one, imageIconCannonball.gameObject, 1.35f, 0f );

                // At max level the cooldown is skipped; it would set the upgrade button back to
                // interactable after Initialize disabled it.
                if( cannonBall.level < N5Config.Static.GetCannonballMaxUpgrade( ) )
                    StartCoroutine( "CoroutineWaitSecond" );
            }
            else
            {
                LsEventListener.Broadcast( "EVENT_OPEN_STORE_GOLD" );
            }
        } );

        buttonBuy.onClick.AddListener( () =>
        {
            int price = N5Config.Static.cannonCannonballBuyPrice;
            if( N5Inven.Static.haveGold >= price )
            {
                // The new ball becomes this row's cannonBall through the Initialize call below,
                // turning the row from buy to upgrade.
                N5Inven.CannonBall newCannonBall = N5Inven.Static.AddCannonball( cannon.cannonSlot );
                N5Inven.Static.haveGold -= price;

                N5Application.Static.SaveGameRecent( );
                N5Application.Static.Save( );
                LsEventListener.Broadcast( "EVENT_REFRESH_UI" );
                LsEventListener.Broadcast( "EVENT_UI_KNIGHT_MANAGE_POWER", cannon.cannonSlot );

                Initialize( cannon, newCannonBall );
                N5GameMaster.PlayEffectTextScaleByNGUITween( Vector3.one, textPower, 1.35f, 0f );
                N5GameMaster.PlayEffectTextScaleByNGUITween( Vector3.one, imageIconCannonball.gameObject, 1.35f, 0f );

                StartCoroutine( "CoroutineWaitSecond" );
            }
            else
            {
                LsEventListener.Broadcast( "EVENT_OPEN_STORE_GOLD" );
            }
        } );
    }

    /// <summary>
    /// Counts unscaled time, so the half-second lock ends even while Time.timeScale is 0. Both
    /// buttons are made interactable afterwards regardless of their earlier state.
    /// </summary>
    System.Collections.IEnumerator CoroutineWaitSecond()
    {
        buttonBuy.interactable          = false;
        buttonUpgrade.interactable      = false;

        float timeAccum = 0f;

        while( timeAccum < 0.5f )
        {
            timeAccum += Time.unscaledDeltaTime;

            yield return null;
        }

        buttonBuy.interactable = true;
        buttonUpgrade.interactable = true;
    }

    //============================================
    public void Initialize( N5Inven.Cannon inCannon, N5Inven.CannonBall inCannonball )
    {
        // Stays 0 when there is no cannonball, so the icon and power label use the level 0
        // entries.
        int level = 0;

        cannon = inCannon;
        cannonBall = inCannonball;

        // Everything is reset first so a reused row keeps nothing from its previous state.
        rootUpgrade.SetActive( false );
        rootUpgradeUpperBox.SetActive( true );

        imageLevel1_5.gameObject.SetActive( false );
        imageLevel6_10.gameObject.SetActive( false );
        imageLevel11_15.gameObject.SetActive( false );

        rootBuy.SetActive( false );
        ////////////////////////////////////////////////
        Sprite sprite;
        if( cannonBall != null )
        {
            rootUpgrade.SetActive( true );
            level = inCannonball.level;

            // Stars fill in groups of five. Level 3 shows star3. Level 8 shows star5 then star3.
            // Level 12 shows star5, star5, star2. Level 0 shows no stars.
            if( level >= 1 )
            {
                if( level < 6 )
                {
                    imageLevel1_5.gameObject.SetActive( true );

                    sprite = Resources.Load<Sprite>( "Sprites/star/star" + level.ToString() );
                    imageLevel1_5.sprite = sprite;
                }
                else if( level < 11 )
                {
                    sprite = Resources.Load<Sprite>( "Sprites/star/star5" );
                    imageLevel1_5.sprite = sprite;

                    sprite = Resources.Load<Sprite>( "Sprites/star/star" + ( level - 5 ).ToString() );
                    imageLevel6_10.sprite = sprite;

                    imageLevel1_5.gameObject.SetActive( true );
                    imageLevel6_10.gameObject.SetActive( true );
                }
                else
                {
                    sprite = Resources.Load<Sprite>( "Sprites/star/star5" );
                    imageLevel1_5.sprite = sprite;

                    sprite = Resources.Load<Sprite>( "Sprites/star/star5" );
                    imageLevel6_10.sprite = sprite;

                    sprite = Resources.Load<Sprite>( "Sprites/star/star" + ( level - 10 ).ToString() );
                    imageLevel11_15.sprite = sprite;

                    imageLevel1_5.gameObject.SetActive( true );
                    imageLevel6_10.gameObject.SetActive( true );
                    imageLevel11_15.gameObject.SetActive( true );
                }
            }

            // Below max, damage is read at level and level+1, so arrayCannonBallDamageFromLevel
            // needs one entry past the highest upgradable level.
            if( level >= N5Config.Static.GetCannonballMaxUpgrade( ) )
            {
                rootUpgradeUpperBox.SetActive( false );
                buttonUpgrade.interactable = false;
            }
            else
            {
                N5GameMaster.SetDigitWithScaling( N5Config.Static.arrayCannonBallUpgradeCost[level], textUpgradePrice );

                textPowerCurrent.text = N5Config.Static.arrayCannonBallDamageFromLevel[ level ].ToString();
                textPowerAfter.text = N5Config.Static.arrayCannonBallDamageFromLevel[ level + 1 ].ToString();
            }
        }
        else
        {
            rootBuy.SetActive( true );
            N5GameMaster.SetDigitWithScaling(N5Config.Static.cannonCannonballBuyPrice, textBuyPrice);
        }

        // The icon path uses a two-digit level: level 7 loads "Sprites/cannon/cannonBall07" and no
        // cannonball loads "cannonBall00".
        sprite = Resources.Load<Sprite>( "Sprites/cannon/cannonBall" + string.Format( "{0:D2}", level ) );
        imageIconCannonball.sprite = sprite;

        // Resizes the icon to the loaded sprite's own pixel size.
        imageIconCannonball.SetNativeSize();

        textPower.text = N5Config.Static.arrayCannonBallDamageFromLevel[level].ToString();
    }
}
