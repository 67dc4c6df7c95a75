/*
 * A Button that, besides the standard transition on targetGraphic, drives up to four more
 * graphics, in slots 2 to 5, each with its own transition mode, colors and sprites.
 * DoStateTransition runs the base transition first. It then updates every slot whose graphic is
 * set, in order from 2 to 5, all from the same state. Only Pressed and Disabled get their own
 * look; every other state, such as Highlighted or Selected, falls back to the slot's normal color
 * or normal sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonIV : Button
{
    /// <summary>
    /// Settings for slot 2; slots 3, 4 and 5 repeat the same five fields. A slot whose graphic is
    /// null is skipped entirely.
    /// </summary>
    public Selectable.Transition transition2;
    public Graphic targetGraphic2;
    public ColorBlock colors2;
    /// <summary>
    /// SpriteState has no normal-state sprite, so this field supplies the sprite for every state
    /// other than Pressed and Disabled.
    /// </summary>
    public Sprite normalSprite2;
    public SpriteState spriteState2;

    public Selectable.Transition transition3;
    public Graphic targetGraphic3;
    public ColorBlock colors3;
    public Sprite normalSprite3;
    public SpriteState spriteState3;

    public Selectable.Transition transition4;
    public Graphic targetGraphic4;
    public ColorBlock colors4;
    public Sprite normalSprite4;
    public SpriteState spriteState4;

    public Selectable.Transition transition5;
    public Graphic targetGraphic5;
    public ColorBlock colors5;
    public Sprite normalSprite5;
    public SpriteState spriteState5;


    /// <summary>
    /// Selectable calls this on each state change. The extra slots ignore instant and the
    /// ColorBlock's fade duration and multiplier, and set color or sprite at once.
    /// </summary>
    protected override void DoStateTransition(Selectable.SelectionState state, bool instant)
    {
        // The base call first applies the inspector's standard transition to targetGraphic.
        base.DoStateTransition(state, instant);


        // Each slot is handled on its own, so a missing graphic or sprite in one slot does not
        // affect the others.
        if (targetGraphic2 != null )
        {
            switch (transition2)
            {
                // For example, with ColorTint the Disabled state sets disabledColor, while
                // Highlighted falls to the default case and sets normalColor.
                case Selectable.Transition.ColorTint:
                    switch (state)
                    {
                        case Selectable.SelectionState.Pressed:
                            targetGraphic2.color = colors2.pressedColor;
                            break;
                        case Selectable.SelectionState.Disabled:
                            targetGraphic2.color = colors2.disabledColor;
                            break;
                        default:
                            targetGraphic2.color = colors2.normalColor;
                            break;
                    }
                    break;
                // The braces scope the local image, so each slot can declare its own.
                case Selectable.Transition.SpriteSwap:
                    {
                        // The as cast yields null when the graphic is not an Image, which skips
                        // the swap for this slot.
                        Image image = targetGraphic2 as Image;
                        if (image != null )
                        {
                            switch (state)
                            {
                                case Selectable.SelectionState.Pressed:
                                    // An unset sprite leaves the current one in place, so without
                                    // a pressedSprite the pressed button keeps whatever sprite it
                                    // showed.
                                    if (spriteState2.pressedSprite != null )
                                    { image.sprite = spriteState2.pressedSprite; }
                                    break;
                                case Selectable.SelectionState.Disabled:
                                    if (spriteState2.disabledSprite != null)
                                    { image.sprite = spriteState2.disabledSprite; }
                                    break;
                                default:
                                    if (normalSprite2 != null)
                                    { image.sprite = normalSprite2; }
                                    break;
                            }
                        }
                    }
                    break;
                // None, and Animation, which has no case here, leave the graphic unchanged.
                case Selectable.Transition.None:
                    break;
            }
        }

        // Slot 3 follows the same state-to-look mapping as slot 2, using its own fields.
        if (targetGraphic3 != null)
        {
            switch (transition3)
            {
                case Selectable.Transition.ColorTint:
                    switch (state)
                    {
                        case Selectable.SelectionState.Pressed:
                            targetGraphic3.color = colors3.pressedColor;
                            break;
                        case Selectable.SelectionState.Disabled:
                            targetGraphic3.color = colors3.disabledColor;
                            break;
                        default:
                            targetGraphic3.color = colors3.normalColor;
                            break;
                    }
                    break;
                case Selectable.Transition.SpriteSwap:
                    {
                        Image image = (Image)targetGraphic3;
                        if (image != null)
                        {
                            switch (state)
                            {
                                case Selectable.SelectionState.Pressed:
                                    // As in slot 2, an unset sprite keeps the sprite currently
                                    // shown.
                                    if (spriteState3.pressedSprite != null)
                                    { image.sprite = spriteState3.pressedSprite; }
                                    break;
                                case Selectable.SelectionState.Disabled:
                                    if (spriteState3.disabledSprite != null)
                                    { image.sprite = spriteState3.disabledSprite; }
                                    break;
                                default:
                                    if (normalSprite3 != null)
                                    { image.sprite = normalSprite3; }
                                    break;
                            }
                        }
                    }

                    break;
                case Selectable.Transition.None:
                    break;
            }
        }


        // Slot 4 follows the same mapping, using its own fields.
        if (targetGraphic4 != null)
        {
            switch (transition4)
            {
                case Selectable.Transition.ColorTint:
                    switch (state)
                    {
                        case Selectable.SelectionState.Pressed:
                            targetGraphic4.color = colors4.pressedColor;
                            break;
                        case Selectable.SelectionState.Disabled:
                            targetGraphic4.color = colors4.disabledColor;
                            break;
                        default:
                            targetGraphic4.color = colors4.normalColor;
                            break;
                    }
                    break;
                case Selectable.Transition.SpriteSwap:
                    {
                        Image image = (Image)targetGraphic4;
                        if (image != null)
                        {
                            switch (state)
                            {
                                case Selectable.SelectionState.Pressed:
                                    if (spriteState4.pressedSprite != null)
                                    { image.sprite = spriteState4.pressedSprite; }
                                    break;
                                case Selectable.SelectionState.Disabled:
                                    if (spriteState4.disabledSprite != null)
                                    { image.sprite = spriteState4.disabledSprite; }
                                    break;
                                default:
                                    if (normalSprite4 != null)
                                    { image.sprite = normalSprite4; }
                                    break;
                            }
                        }
                    }

                    break;
                case Selectable.Transition.None:
                    break;
            }
        }


        // Slot 5 runs last, so if it shares a graphic with an earlier slot, its color or sprite is
        // the one that stays.
        if (targetGraphic5 != null)
        {
            switch (transition5)
            {
                case Selectable.Transition.ColorTint:
                    switch (state)
                    {
                        case Selectable.SelectionState.Pressed:
                            targetGraphic5.color = colors5.pressedColor;
                            break;
                        case Selectable.SelectionState.Disabled:
                            targetGraphic5.color = colors5.disabledColor;
                            break;
                        default:
                            targetGraphic5.color = colors5.normalColor;
                            break;
                    }
                    break;
                case Selectable.Transition.SpriteSwap:
                    {
                        Image image = (Image)targetGraphic5;
                        if (image != null)
                        {
                            switch (state)
                            {
                                case Selectable.SelectionState.Pressed:
                                    if (spriteState5.pressedSprite != null)
                                    { image.sprite = spriteState5.pressedSprite; }
                                    break;
                                case Selectable.SelectionState.Disabled:
                                    if (spriteState5.disabledSprite != null)
                                    { image.sprite = spriteState5.disabledSprite; }
                                    break;
                                default:
                                    if (normalSprite5 != null)
                                    { image.sprite = normalSprite5; }
                                    break;
                            }
                        }
                    }

                    break;
                case Selectable.Transition.None:
                    break;
            }
        }

    }

}
