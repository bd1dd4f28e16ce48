/*
 * Fills one row of the knight list. Initialize loads the icon, power and name from the knight
 * table and wires the buy, delete, upgrade and ability buttons to the game master with the knight
 * id. It also shows a gold, gem or lock price icon. SetHave writes owned and reserve counts, fades
 * the row when none are held, and sets the level star, pulsing it at max. SetIncreaseKnightPrev
 * shows the count one lower; EffectIncreaseKnight then pops the row, writes the stored counts back
 * after 0.1 s and pulses until input arrives. haveUnit and haveUnitReserve carry the counts from
 * SetHave to these effects.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class N5UIListItemKnight : MonoBehaviour
{
    //================================= DATA
    public Image                        knightIcon;
    /// <summary>
    /// Copy of the icon, shown only for the half-second EffectKnightIconScale animation.
    /// </summary>
    public Image                        knightIconTemp;

    public Image                        imageStar;
    public Button                       buttonBuy;
    public Button                       buttonUpgrade;
    public Button                       buttonDelete;

    public Button                       buttonAbility;

    public Text                         textPower;
    public Text                         textHave;
    public Text                         textHaveReserve;

    public Text                         textNew;

    public Text                         textXPrefix;
    public Text                         textPriceBuy;
    public Text                         textUnitLevel;
    public Text                         textUpgradeButton;

    public Image                        imageNewArrived;
    public Image                        imagePriceIconGem;
    public Image                        imagePriceIconGold;
    public Image                        imagePriceIconLock;
    public Image                        imageBack;

    public Text                         textName;

    public Image                        imageSkill0;
    public Image                        imageSkill1;

    //================================= Local variable
    int                                 knightId;
    int                                 haveUnit;
    int                                 haveUnitReserve;

    //============================
    public void Initialize( int inId, N5GameMaster inGM, bool isNew, bool satisfyLevel, bool satisfyLevelGold, string inPriceText, string inPriceSell )
    {
        knightId = inId;

        Sprite icon = Resources.Load<Sprite>( "Sprites/knight/" + N5Data.Static.GetIconFromKnightTable( inId ) );
        knightIcon.sprite = icon;
        knightIconTemp.sprite = icon;

        int level = N5Inven.Static.GetKnightLevel( inId );
        textPower.text = N5Data.Static.GetPowerFromKnightTable( inId, level ).ToString( );

        // AddListener accumulates: each Initialize call on the same row adds one more handler to
        // each button.
        buttonBuy.onClick.AddListener( () =>
        {
            inGM.ON_CLICK_KNIGHT_BUY( inId );
        } );

        if( buttonDelete )
        {
            buttonDelete.onClick.AddListener( () =>
            {
                inGM.ON_CLICK_KNIGHT_DELETE( inId );
            } );
        }

        if( buttonUpgrade )
        {
            buttonUpgrade.onClick.AddListener( ( ) =>
            {
                inGM.ON_CLICK_KNIGHT_UPGRADE(inId);
            } );
        }

        if( buttonAbility )
        {
            buttonAbility.onClick.AddListener(() =>
            {
                inGM.ON_CLICK_KNIGHT_SPECIAL_DETAIL(inId);
            });
        }

        // All three icons are hidden, then one is shown. Gold or gem is chosen by satisfyLevelGold
        // when the level is met; otherwise the lock is shown.
        imagePriceIconGold.gameObject.SetActive( false );
        imagePriceIconGem.gameObject.SetActive( false );
        imagePriceIconLock.gameObject.SetActive( false );

        // The default knight has no buy button.
        if( inId == N5Config.Static.defaultKnightId )
        {
            buttonBuy.gameObject.SetActive( false );
        }

        if( satisfyLevel )
        {
            if( satisfyLevelGold )
                imagePriceIconGold.gameObject.SetActive( true );
            else
                imagePriceIconGem.gameObject.SetActive( true );
        }
        else
        {
            imageBack.color = new Color( 1f, 1f, 1f, 0.25f );
            // Tinting the sprite black with full alpha draws the icon as a solid silhouette.
            knightIcon.color = new Color( 0f, 0f, 0f, 1f );

            imagePriceIconLock.gameObject.SetActive( true );
        }

        textPriceBuy.text = inPriceText;

        knightIconTemp.gameObject.SetActive( false );

        if (textNew)
        {
            textNew.gameObject.SetActive(isNew);
        }

        if ( textName )
        {
            // The table gives a string index, which GetString turns into the displayed name.
            int nameIndex = N5Data.Static.GetNameFromKnightTable( inId );

            textName.text = N5Data.Static.GetString( nameIndex );
        }

        ///////////
        if( imageSkill0 && imageSkill1 )
        {
            int skillType = N5Data.Static.GetSkillType( inId );

            if( skillType > 0 )
            {
                Sprite sprite = Resources.Load<Sprite>( "Sprites/skill/skill_" + string.Format("{0:00}", skillType) );
                imageSkill0.sprite = sprite;
            }
            else
            {
                imageSkill0.enabled = false;
            }

            skillType = N5Data.Static.GetSkillType_2( inId );

            if( skillType > 0 )
            {
                Sprite sprite = Resources.Load<Sprite>( "Sprites/skill/skill_" + string.Format("{0:00}", skillType) );
                imageSkill1.sprite = sprite;
            }
            else
            {
                imageSkill1.enabled = false;
            }
        }
    }

    public void SetNewArrived()
    {
        if( imageNewArrived )
            imageNewArrived.gameObject.SetActive( true );
    }

    public void SetNewText()
    {
        if( textNew )
            textNew.gameObject.SetActive( true );
    }

    /// <summary>
    /// forceDeactive hides the delete button even when units are held.
    /// </summary>
    public void SetHave( int inHave, int inHaveReserve, bool forceDeactive = false )
    {
        if( textHave )
        {
            textHave.text = inHave.ToString();
        }

        if (textHaveReserve)
        {
            textHaveReserve.text = "(" + inHaveReserve.ToString() + ")";
        }

        if( textHaveReserve )
        {
            // Reserve text is pale yellow at zero or below and red when any reserve exists.
            textHaveReserve.color = inHaveReserve <= 0 ? new Color(1f, 1f, 0.847f) : Color.red;
        }

        imageBack.color = inHave <= 0 && inHaveReserve <= 0 ? new Color(1f, 1f, 1f, 0.25f) : new Color(1f, 1f, 1f, 1f);
        // Both branches tint the icon white, replacing the black silhouette Initialize sets for a
        // locked knight.
        knightIcon.color = inHave <= 0 && inHaveReserve <= 0 ? new Color(1f, 1f, 1f, 0.25f) : new Color(1f, 1f, 1f, 1f);

        // Counts are ints, so this is the same case as the zero-or-below fade above: with none
        // held, the count labels and delete button are hidden.
        if ( inHave < 1 && inHaveReserve < 1 )
        {
            if( textXPrefix )
                   textXPrefix.gameObject.SetActive( false );
            if( textHave )
                textHave.gameObject.SetActive( false );
            if (textHaveReserve)
                textHaveReserve.gameObject.SetActive(false);
            if ( buttonDelete )
                buttonDelete.gameObject.SetActive( false );
        }
        else
        {
            if (textXPrefix)
                textXPrefix.gameObject.SetActive(true);
            if (textHave)
                textHave.gameObject.SetActive(true);
            if (textHaveReserve)
                textHaveReserve.gameObject.SetActive(true);
            if( buttonDelete )
                buttonDelete.gameObject.SetActive( forceDeactive == false );
        }

        ///////////////////////// Set Star
        if( imageStar )
        {
            int knightLevel                     = N5Inven.Static.GetKnightLevel( knightId );
            int upgType                         = N5Data.Static.GetUpgradeFromKnightTable( knightId );

            // When no sprite exists at that path, Resources.Load returns null and the star image
            // is disabled.
            Sprite star                         = Resources.Load<Sprite>( "Sprites/star/star" + knightLevel.ToString( ) );
            imageStar.enabled                       = star == null ? false : true;
            imageStar.sprite                        = star;
            // The maximum level depends on the knight's upgrade type from the table.
            bool reachMax = knightLevel >= N5Data.Static.GetUpgradeMax( upgType );
            if( reachMax )
            {
                // At max, the star pulses between 1.1x and 1x every half second.
                TweenScale tweenScale = TweenScale.Begin( imageStar.gameObject, 0.5f, Vector3.one );
                tweenScale.from = Vector3.one * 1.1f;
                tweenScale.style = UITweener.Style.PingPong;
            }            
        }

        // Stored last; the increase effects read these to show and restore the counts.
        haveUnit                            = inHave;
        haveUnitReserve                     = inHaveReserve;
    }

    public void SetEnableBuy( bool inEnable )
    {
        buttonBuy.interactable              = inEnable;
    }

    public void SetDeactiveBuy( )
    {
        buttonBuy.gameObject.SetActive( false );
    }

    public void SetActiveUpgrade( bool isActive )
    {
        buttonUpgrade.gameObject.SetActive( isActive );
        // Interactivity comes from the inventory, not from isActive. The pulse is added only when
        // an upgrade is possible.
        buttonUpgrade.interactable = N5Inven.Static.CanUpgrade( knightId );
        
        if( buttonUpgrade.interactable )
        {
            TweenScale tweenScale = TweenScale.Begin( buttonUpgrade.gameObject, 0.5f, Vector3.one );
            tweenScale.from = Vector3.one * 1.025f;
            tweenScale.style = UITweener.Style.PingPong;
        }
    }

    public void EffectKnightIconScale( )
    {
        knightIconTemp.gameObject.SetActive( true );

        TweenScale tweenComponent = knightIconTemp.gameObject.GetComponent<TweenScale>( );
        tweenComponent.ResetToBeginning( );
        tweenComponent.PlayForward( );

        // After 0.5 s of real time the temporary icon is hidden again.
        StartCoroutine( "CoroutineStop", 0.5f );
    }

    /// <summary>
    /// Shows the count as it was before one unit arrived. The reserve is lowered when it is
    /// positive, otherwise the owned count: with 3 owned and no reserve, textHave shows 2.
    /// </summary>
    public void SetIncreaseKnightPrev( )
    {
        if( haveUnitReserve > 0 )
        {
            if (textHaveReserve)
                textHaveReserve.text = "(" + ( haveUnitReserve - 1 ).ToString() + ")";
        }
        else
        {
            if (textHave)
                textHave.text = ( haveUnit - 1 ).ToString();
        }
    }

    public void EffectIncreaseKnight( )
    {
        // The row pops from 1.15x down to 1x over 0.25 s.
        TweenScale tweenScale = TweenScale.Begin( this.gameObject, 0.25f, Vector3.one );
        tweenScale.from = Vector3.one * 1.15f;

        StartCoroutine( "CoroutineDelayIncreaseKnight", 0.1f );
    }

    IEnumerator CoroutineDelayIncreaseKnight( float inDelay )
    {
        float timeStart = Time.realtimeSinceStartup;

        // Real-time wait, so the counts update even with Time.timeScale at 0.
        while( Time.realtimeSinceStartup - timeStart < inDelay ) { yield return null; }

        if( textHaveReserve )
        {
            textHaveReserve.text = "(" + haveUnitReserve.ToString() + ")";
        }
        if( textHave )
        {
            textHave.text = haveUnit.ToString();
        }

        TweenScale tweenScale = TweenScale.Begin( this.gameObject, 0.5f, Vector3.one );
        tweenScale.from = Vector3.one * 1.02f;
        tweenScale.style = UITweener.Style.PingPong;


        // The row keeps pulsing until any key or mouse button is held, then a one-shot tween
        // settles it back to 1x.
        while( Input.anyKey == false )
        {
            yield return null;
        }

        TweenScale tween = TweenScale.Begin( this.gameObject, 0.25f, Vector3.one );
        tween.style = UITweener.Style.Once;
    }

    IEnumerator CoroutineStop( float inDelay )
    {
        float timeStart = Time.realtimeSinceStartup;

        while( Time.realtimeSinceStartup - timeStart < inDelay ) { yield return null; }
        knightIconTemp.gameObject.SetActive( false );
    }

    public void ON_CLICK_KNIGHT_SPECIAL_DETAIL()
    {

    }
}
