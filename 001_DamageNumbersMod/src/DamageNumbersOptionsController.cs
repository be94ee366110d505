/*
 * Runs an in-game options window for the damage-number overlay. Init looks up the child buttons
 * and labels by id and wires each press to a handler. Each handler changes static state in
 * DNSettings, DisplaySettings, DamageController or the HUD's RectTransform, then calls RefreshUI.
 * RefreshUI reads those same static values back into the button and label text, so the controller
 * keeps no copy of any setting. A widget that is absent, or is not of the expected type, leaves
 * its field null, and every later use checks for null first.
 */
using System;
using UnityEngine;

public class DamageNumbersOptionsController : XUiController
{
    /// <summary>
    /// Widget references are resolved once in Init and never reassigned. Each may be null, so any
    /// new use must be guarded the same way the existing ones are.
    /// </summary>
    private XUiC_SimpleButton btnToggleLogging, btnRestoreDefaults, btnShowTest;
    private XUiC_SimpleButton btnNudgeLeft, btnNudgeRight, btnNudgeUp, btnNudgeDown;
    private XUiC_SimpleButton btnIncMergeWindow, btnDecMergeWindow;
    /// <summary>
    /// These are the label view components of child controllers, not the controllers themselves, so
    /// RefreshUI sets their Text directly.
    /// </summary>
    private XUiV_Label lblMergeWindow, lblCurrentPosition;
    
    /// <summary>
    /// Each button flips one DisplaySettings bool, and the buttons are grouped by the display
    /// section they control.
    /// </summary>
    private XUiC_SimpleButton btnToggleDpsLabel, btnToggleDpsValue, btnToggleDpsTimeSpan;
    private XUiC_SimpleButton btnToggleRoboLabel, btnToggleRoboTotal, btnToggleRoboBreakdown, btnToggleRoboKill;
    private XUiC_SimpleButton btnToggleMolo1Label, btnToggleMolo1Total, btnToggleMolo1Breakdown, btnToggleMolo1Kill;
    private XUiC_SimpleButton btnToggleMolo2Label, btnToggleMolo2Total, btnToggleMolo2Breakdown, btnToggleMolo2Kill;
    private XUiC_SimpleButton btnToggleHit1Label, btnToggleHit1Total, btnToggleHit1Breakdown, btnToggleHit1Kill, btnToggleHit1Victims;
    private XUiC_SimpleButton btnToggleHit2Label, btnToggleHit2Total, btnToggleHit2Breakdown, btnToggleHit2Kill, btnToggleHit2Victims;
    
    /// <summary>
    /// Step buttons for the two scale settings, plus the labels that show each scale as a
    /// percentage.
    /// </summary>
    private XUiC_SimpleButton btnIncHudScale, btnDecHudScale, btnIncFloatyScale, btnDecFloatyScale;
    private XUiV_Label lblHudScale, lblFloatyScale;

    // --- Damage Display and Animation Toggles ---
    private XUiC_SimpleButton btnShowDefault, btnShowBleed, btnShowFire, btnShowRobo, btnShowExplosive;
    private XUiC_SimpleButton btnAnimBleed, btnAnimFire, btnAnimRobo, btnAnimExplosive, btnAnimBow, btnAnimShotgun;

    /// <summary>
    /// Lookups must all finish before the subscriptions below, because Subscribe and
    /// SubscribeToggle silently skip any button that is still null.
    /// </summary>
    public override void Init()
    {
        base.Init();

        btnToggleLogging = GetChildById("btnDNToggleLogging") as XUiC_SimpleButton;
        btnRestoreDefaults = GetChildById("btnDNRestoreDefaults") as XUiC_SimpleButton;
        btnShowTest = GetChildById("btnDNShowTest") as XUiC_SimpleButton;

        btnNudgeLeft = GetChildById("btnNudgeLeft") as XUiC_SimpleButton;
        btnNudgeRight = GetChildById("btnNudgeRight") as XUiC_SimpleButton;
        btnNudgeUp = GetChildById("btnNudgeUp") as XUiC_SimpleButton;
        btnNudgeDown = GetChildById("btnNudgeDown") as XUiC_SimpleButton;

        btnIncMergeWindow = GetChildById("btnIncMergeWindow") as XUiC_SimpleButton;
        btnDecMergeWindow = GetChildById("btnDecMergeWindow") as XUiC_SimpleButton;
        
        // The ?. turns a missing child into a null label instead of an exception when reading
        // ViewComponent.
        lblMergeWindow = GetChildById("lblMergeWindow")?.ViewComponent as XUiV_Label;
        lblCurrentPosition = GetChildById("lblCurrentPosition")?.ViewComponent as XUiV_Label;

        // Scale buttons and labels
        btnIncHudScale = GetChildById("btnIncHudScale") as XUiC_SimpleButton;
        btnDecHudScale = GetChildById("btnDecHudScale") as XUiC_SimpleButton;
        btnIncFloatyScale = GetChildById("btnIncFloatyScale") as XUiC_SimpleButton;
        btnDecFloatyScale = GetChildById("btnDecFloatyScale") as XUiC_SimpleButton;
        lblHudScale = GetChildById("lblHudScale")?.ViewComponent as XUiV_Label;
        lblFloatyScale = GetChildById("lblFloatyScale")?.ViewComponent as XUiV_Label;

        // Visibility and Animation Toggles
        btnShowDefault = GetChildById("btnShowDefault") as XUiC_SimpleButton;
        btnShowBleed = GetChildById("btnShowBleed") as XUiC_SimpleButton;
        btnShowFire = GetChildById("btnShowFire") as XUiC_SimpleButton;
        btnShowRobo = GetChildById("btnShowRobo") as XUiC_SimpleButton;
        btnShowExplosive = GetChildById("btnShowExplosive") as XUiC_SimpleButton;

        btnAnimBleed = GetChildById("btnAnimBleed") as XUiC_SimpleButton;
        btnAnimFire = GetChildById("btnAnimFire") as XUiC_SimpleButton;
        btnAnimRobo = GetChildById("btnAnimRobo") as XUiC_SimpleButton;
        btnAnimExplosive = GetChildById("btnAnimExplosive") as XUiC_SimpleButton;
        btnAnimBow = GetChildById("btnAnimBow") as XUiC_SimpleButton;
        btnAnimShotgun = GetChildById("btnAnimShotgun") as XUiC_SimpleButton;

        btnToggleDpsLabel = GetChildById("btnToggleDpsLabel") as XUiC_SimpleButton;
        btnToggleDpsValue = GetChildById("btnToggleDpsValue") as XUiC_SimpleButton;
        btnToggleDpsTimeSpan = GetChildById("btnToggleDpsTimeSpan") as XUiC_SimpleButton;

        btnToggleRoboLabel = GetChildById("btnToggleRoboLabel") as XUiC_SimpleButton;
        btnToggleRoboTotal = GetChildById("btnToggleRoboTotal") as XUiC_SimpleButton;
        btnToggleRoboBreakdown = GetChildById("btnToggleRoboBreakdown") as XUiC_SimpleButton;
        btnToggleRoboKill = GetChildById("btnToggleRoboKill") as XUiC_SimpleButton;

        btnToggleMolo1Label = GetChildById("btnToggleMolo1Label") as XUiC_SimpleButton;
        btnToggleMolo1Total = GetChildById("btnToggleMolo1Total") as XUiC_SimpleButton;
        btnToggleMolo1Breakdown = GetChildById("btnToggleMolo1Breakdown") as XUiC_SimpleButton;
        btnToggleMolo1Kill = GetChildById("btnToggleMolo1Kill") as XUiC_SimpleButton;

        btnToggleMolo2Label = GetChildById("btnToggleMolo2Label") as XUiC_SimpleButton;
        btnToggleMolo2Total = GetChildById("btnToggleMolo2Total") as XUiC_SimpleButton;
        btnToggleMolo2Breakdown = GetChildById("btnToggleMolo2Breakdown") as XUiC_SimpleButton;
        btnToggleMolo2Kill = GetChildById("btnToggleMolo2Kill") as XUiC_SimpleButton;

        btnToggleHit1Label = GetChildById("btnToggleHit1Label") as XUiC_SimpleButton;
        btnToggleHit1Total = GetChildById("btnToggleHit1Total") as XUiC_SimpleButton;
        btnToggleHit1Breakdown = GetChildById("btnToggleHit1Breakdown") as XUiC_SimpleButton;
        btnToggleHit1Kill = GetChildById("btnToggleHit1Kill") as XUiC_SimpleButton;
        btnToggleHit1Victims = GetChildById("btnToggleHit1Victims") as XUiC_SimpleButton;

        btnToggleHit2Label = GetChildById("btnToggleHit2Label") as XUiC_SimpleButton;
        btnToggleHit2Total = GetChildById("btnToggleHit2Total") as XUiC_SimpleButton;
        btnToggleHit2Breakdown = GetChildById("btnToggleHit2Breakdown") as XUiC_SimpleButton;
        btnToggleHit2Kill = GetChildById("btnToggleHit2Kill") as XUiC_SimpleButton;
        btnToggleHit2Victims = GetChildById("btnToggleHit2Victims") as XUiC_SimpleButton;
        
        Subscribe(btnToggleLogging, OnPress_ToggleLogging);
        Subscribe(btnRestoreDefaults, OnPress_RestoreDefaults);
        Subscribe(btnShowTest, OnPress_ShowTest);
        
        // Each press moves the overlay 25 units in anchoredPosition space, and positive y is up.
        // For example, two Right presses and one Up press from (0, 0) end at (50, 25).
        if (btnNudgeLeft != null) btnNudgeLeft.OnPressed += (s, a) => NudgePosition(-25f, 0);
        if (btnNudgeRight != null) btnNudgeRight.OnPressed += (s, a) => NudgePosition(25f, 0);
        if (btnNudgeUp != null) btnNudgeUp.OnPressed += (s, a) => NudgePosition(0, 25f);
        if (btnNudgeDown != null) btnNudgeDown.OnPressed += (s, a) => NudgePosition(0, -25f);

        // Steps are 0.1 seconds; AdjustMergeWindow clamps the result to the range 0.1 to 5.0.
        if (btnIncMergeWindow != null) btnIncMergeWindow.OnPressed += (s, a) => AdjustMergeWindow(0.1f);
        if (btnDecMergeWindow != null) btnDecMergeWindow.OnPressed += (s, a) => AdjustMergeWindow(-0.1f);

        // A step of 0.05 shows up as 5 percentage points in the scale labels, for example 100% to
        // 105%.
        if (btnIncHudScale != null) btnIncHudScale.OnPressed += (s, a) => AdjustHudScale(0.05f);
        if (btnDecHudScale != null) btnDecHudScale.OnPressed += (s, a) => AdjustHudScale(-0.05f);
        if (btnDecFloatyScale != null) btnDecFloatyScale.OnPressed += (s, a) => AdjustFloatyScale(-0.05f);
        if (btnIncFloatyScale != null) btnIncFloatyScale.OnPressed += (s, a) => AdjustFloatyScale(0.05f);

        // Subscribe to Visibility / Animation toggles
        SubscribeToggle(btnShowDefault, () => DNSettings.ShowDefaultDamage, v => DNSettings.ShowDefaultDamage = v);
        SubscribeToggle(btnShowBleed, () => DNSettings.ShowBleedDamage, v => DNSettings.ShowBleedDamage = v);
        SubscribeToggle(btnShowFire, () => DNSettings.ShowFireDamage, v => DNSettings.ShowFireDamage = v);
        SubscribeToggle(btnShowRobo, () => DNSettings.ShowRoboDamage, v => DNSettings.ShowRoboDamage = v);
        SubscribeToggle(btnShowExplosive, () => DNSettings.ShowExplosiveDamage, v => DNSettings.ShowExplosiveDamage = v);

        SubscribeToggle(btnAnimBleed, () => DNSettings.UseBleedAnimation, v => DNSettings.UseBleedAnimation = v);
        SubscribeToggle(btnAnimFire, () => DNSettings.UseFireAnimation, v => DNSettings.UseFireAnimation = v);
        SubscribeToggle(btnAnimRobo, () => DNSettings.UseRoboAnimation, v => DNSettings.UseRoboAnimation = v);
        SubscribeToggle(btnAnimExplosive, () => DNSettings.UseExplosiveAnimation, v => DNSettings.UseExplosiveAnimation = v);
        SubscribeToggle(btnAnimBow, () => DNSettings.UseBowAnimation, v => DNSettings.UseBowAnimation = v);
        SubscribeToggle(btnAnimShotgun, () => DNSettings.UseShotgunAnimation, v => DNSettings.UseShotgunAnimation = v);

        SubscribeToggle(btnToggleDpsLabel, () => DisplaySettings.ShowDpsLabel, v => DisplaySettings.ShowDpsLabel = v);
        SubscribeToggle(btnToggleDpsValue, () => DisplaySettings.ShowDpsValue, v => DisplaySettings.ShowDpsValue = v);
        SubscribeToggle(btnToggleDpsTimeSpan, () => DisplaySettings.ShowDpsTimeSpan, v => DisplaySettings.ShowDpsTimeSpan = v);
        
        SubscribeToggle(btnToggleRoboLabel, () => DisplaySettings.ShowRoboLabel, v => DisplaySettings.ShowRoboLabel = v);
        SubscribeToggle(btnToggleRoboTotal, () => DisplaySettings.ShowRoboTotal, v => DisplaySettings.ShowRoboTotal = v);
        SubscribeToggle(btnToggleRoboBreakdown, () => DisplaySettings.ShowRoboBreakdown, v => DisplaySettings.ShowRoboBreakdown = v);
        SubscribeToggle(btnToggleRoboKill, () => DisplaySettings.ShowRoboKill, v => DisplaySettings.ShowRoboKill = v);
        
        SubscribeToggle(btnToggleMolo1Label, () => DisplaySettings.ShowMolo1Label, v => DisplaySettings.ShowMolo1Label = v);
        SubscribeToggle(btnToggleMolo1Total, () => DisplaySettings.ShowMolo1Total, v => DisplaySettings.ShowMolo1Total = v);
        SubscribeToggle(btnToggleMolo1Breakdown, () => DisplaySettings.ShowMolo1Breakdown, v => DisplaySettings.ShowMolo1Breakdown = v);
        SubscribeToggle(btnToggleMolo1Kill, () => DisplaySettings.ShowMolo1Kill, v => DisplaySettings.ShowMolo1Kill = v);
        
        SubscribeToggle(btnToggleMolo2Label, () => DisplaySettings.ShowMolo2Label, v => DisplaySettings.ShowMolo2Label = v);
        SubscribeToggle(btnToggleMolo2Total, () => DisplaySettings.ShowMolo2Total, v => DisplaySettings.ShowMolo2Total = v);
        SubscribeToggle(btnToggleMolo2Breakdown, () => DisplaySettings.ShowMolo2Breakdown, v => DisplaySettings.ShowMolo2Breakdown = v);
        SubscribeToggle(btnToggleMolo2Kill, () => DisplaySettings.ShowMolo2Kill, v => DisplaySettings.ShowMolo2Kill = v);
        
        SubscribeToggle(btnToggleHit1Label, () => DisplaySettings.ShowHit1Label, v => DisplaySettings.ShowHit1Label = v);
        SubscribeToggle(btnToggleHit1Total, () => DisplaySettings.ShowHit1Total, v => DisplaySettings.ShowHit1Total = v);
        SubscribeToggle(btnToggleHit1Breakdown, () => DisplaySettings.ShowHit1Breakdown, v => DisplaySettings.ShowHit1Breakdown = v);
        SubscribeToggle(btnToggleHit1Kill, () => DisplaySettings.ShowHit1Kill, v => DisplaySettings.ShowHit1Kill = v);
        SubscribeToggle(btnToggleHit1Victims, () => DisplaySettings.ShowHit1Victims, v => DisplaySettings.ShowHit1Victims = v);
        
        SubscribeToggle(btnToggleHit2Label, () => DisplaySettings.ShowHit2Label, v => DisplaySettings.ShowHit2Label = v);
        SubscribeToggle(btnToggleHit2Total, () => DisplaySettings.ShowHit2Total, v => DisplaySettings.ShowHit2Total = v);
        SubscribeToggle(btnToggleHit2Breakdown, () => DisplaySettings.ShowHit2Breakdown, v => DisplaySettings.ShowHit2Breakdown = v);
        SubscribeToggle(btnToggleHit2Kill, () => DisplaySettings.ShowHit2Kill, v => DisplaySettings.ShowHit2Kill = v);
        SubscribeToggle(btnToggleHit2Victims, () => DisplaySettings.ShowHit2Victims, v => DisplaySettings.ShowHit2Victims = v);

        // This call has no effect if the view is not yet visible, because RefreshUI returns early
        // in that case.
        RefreshUI();
    }

    /// <summary>
    /// Refreshing on every open keeps the text in step with the static settings. The refresh in
    /// Init can be skipped while the window is hidden, and values may change while it is closed.
    /// </summary>
    public override void OnOpen()
    {
        base.OnOpen();
        RefreshUI();
    }

    private void RefreshUI()
    {
        // While the window is hidden nothing is rewritten and IsDirty is not set. Changes made in
        // that time appear only after the next OnOpen.
        if (!this.viewComponent.IsVisible) return;

        // These on/off words are literals rather than localization keys, and every toggle in this
        // method shares them.
        string valOn = "ON";
        string valOff = "OFF";
        
        // The logging button text is the localized prefix, a space, and then ON or OFF based on
        // DamageController.VerboseLogging.
        if (btnToggleLogging != null) btnToggleLogging.Text = Localization.Get("dn_ui_verbose_logging_button") + " " + (DamageController.VerboseLogging ? valOn : valOff);

        if (lblCurrentPosition != null)
        {
            // The position comes from the live transform, not from HudPosX or HudPosY, so after a
            // restore it shows where the overlay really is. F0 rounds each axis, so (12.6, -40.2)
            // reads "(13, -40)". If the HUD transform is not available, the label shows N/A.
            RectTransform root = DamageHUD.GetRectTransform();
            lblCurrentPosition.Text = (root != null) ? $"{Localization.Get("dn_ui_pos_prefix")} ({root.anchoredPosition.x:F0}, {root.anchoredPosition.y:F0})" : $"{Localization.Get("dn_ui_pos_prefix")} (N/A)";
        }

        // The merge window is stored rounded to two decimals but shown with one, so 1.5 is shown
        // as "1.5s". The "(Default 1.5s)" text is fixed and is not read from DamageNumbersConfig.
        if (lblMergeWindow != null) lblMergeWindow.Text = $"{Localization.Get("dn_ui_current_prefix")} {DamageController.UniversalMergeWindow:F1}s (Default 1.5s)";
        // The stored scale is a fraction shown as a percentage, so 1.25 reads "125%" and 0.2 reads
        // "20%".
        if (lblHudScale != null) lblHudScale.Text = $"{Localization.Get("dn_ui_current_prefix")} {DNSettings.HudScale * 100:F0}%";
        if (lblFloatyScale != null) lblFloatyScale.Text = $"{Localization.Get("dn_ui_current_prefix")} {DNSettings.FloatyScale * 100:F0}%";

        // Several sections reuse the same text keys, such as dn_ui_label, so a button's text alone
        // does not name its section.
        RefreshToggleText(btnToggleDpsLabel, "dn_ui_label", DisplaySettings.ShowDpsLabel, valOn, valOff);
        RefreshToggleText(btnToggleDpsValue, "dn_ui_value", DisplaySettings.ShowDpsValue, valOn, valOff);
        RefreshToggleText(btnToggleDpsTimeSpan, "dn_ui_time_span", DisplaySettings.ShowDpsTimeSpan, valOn, valOff);
        
        RefreshToggleText(btnToggleRoboLabel, "dn_ui_label", DisplaySettings.ShowRoboLabel, valOn, valOff);
        RefreshToggleText(btnToggleRoboTotal, "dn_ui_total", DisplaySettings.ShowRoboTotal, valOn, valOff);
        RefreshToggleText(btnToggleRoboBreakdown, "dn_ui_breakdown", DisplaySettings.ShowRoboBreakdown, valOn, valOff);
        RefreshToggleText(btnToggleRoboKill, "dn_ui_kill_icon", DisplaySettings.ShowRoboKill, valOn, valOff);
        
        RefreshToggleText(btnToggleMolo1Label, "dn_ui_label", DisplaySettings.ShowMolo1Label, valOn, valOff);
        RefreshToggleText(btnToggleMolo1Total, "dn_ui_total", DisplaySettings.ShowMolo1Total, valOn, valOff);
        RefreshToggleText(btnToggleMolo1Breakdown, "dn_ui_breakdown", DisplaySettings.ShowMolo1Breakdown, valOn, valOff);
        RefreshToggleText(btnToggleMolo1Kill, "dn_ui_kill_icon", DisplaySettings.ShowMolo1Kill, valOn, valOff);
        
        RefreshToggleText(btnToggleMolo2Label, "dn_ui_label", DisplaySettings.ShowMolo2Label, valOn, valOff);
        RefreshToggleText(btnToggleMolo2Total, "dn_ui_total", DisplaySettings.ShowMolo2Total, valOn, valOff);
        RefreshToggleText(btnToggleMolo2Breakdown, "dn_ui_breakdown", DisplaySettings.ShowMolo2Breakdown, valOn, valOff);
        RefreshToggleText(btnToggleMolo2Kill, "dn_ui_kill_icon", DisplaySettings.ShowMolo2Kill, valOn, valOff);
        
        RefreshToggleText(btnToggleHit1Label, "dn_ui_label", DisplaySettings.ShowHit1Label, valOn, valOff);
        RefreshToggleText(btnToggleHit1Total, "dn_ui_total", DisplaySettings.ShowHit1Total, valOn, valOff);
        RefreshToggleText(btnToggleHit1Breakdown, "dn_ui_breakdown", DisplaySettings.ShowHit1Breakdown, valOn, valOff);
        RefreshToggleText(btnToggleHit1Kill, "dn_ui_kill_icon", DisplaySettings.ShowHit1Kill, valOn, valOff);
        RefreshToggleText(btnToggleHit1Victims, "dn_ui_victims", DisplaySettings.ShowHit1Victims, valOn, valOff);
        
        RefreshToggleText(btnToggleHit2Label, "dn_ui_label", DisplaySettings.ShowHit2Label, valOn, valOff);
        RefreshToggleText(btnToggleHit2Total, "dn_ui_total", DisplaySettings.ShowHit2Total, valOn, valOff);
        RefreshToggleText(btnToggleHit2Breakdown, "dn_ui_breakdown", DisplaySettings.ShowHit2Breakdown, valOn, valOff);
        RefreshToggleText(btnToggleHit2Kill, "dn_ui_kill_icon", DisplaySettings.ShowHit2Kill, valOn, valOff);
        RefreshToggleText(btnToggleHit2Victims, "dn_ui_victims", DisplaySettings.ShowHit2Victims, valOn, valOff);
        
        // Refresh Visibility / Animation toggles
        RefreshToggleText(btnShowDefault, "dn_ui_vis_default", DNSettings.ShowDefaultDamage, valOn, valOff);
        RefreshToggleText(btnShowBleed, "dn_ui_vis_bleed", DNSettings.ShowBleedDamage, valOn, valOff);
        RefreshToggleText(btnShowFire, "dn_ui_vis_fire", DNSettings.ShowFireDamage, valOn, valOff);
        RefreshToggleText(btnShowRobo, "dn_ui_vis_robo", DNSettings.ShowRoboDamage, valOn, valOff);
        RefreshToggleText(btnShowExplosive, "dn_ui_vis_explosive", DNSettings.ShowExplosiveDamage, valOn, valOff);

        RefreshToggleText(btnAnimBleed, "dn_ui_anim_bleed", DNSettings.UseBleedAnimation, valOn, valOff);
        RefreshToggleText(btnAnimFire, "dn_ui_anim_fire", DNSettings.UseFireAnimation, valOn, valOff);
        RefreshToggleText(btnAnimRobo, "dn_ui_anim_robo", DNSettings.UseRoboAnimation, valOn, valOff);
        RefreshToggleText(btnAnimExplosive, "dn_ui_anim_explosive", DNSettings.UseExplosiveAnimation, valOn, valOff);
        RefreshToggleText(btnAnimBow, "dn_ui_anim_bow", DNSettings.UseBowAnimation, valOn, valOff);
        RefreshToggleText(btnAnimShotgun, "dn_ui_anim_shotgun", DNSettings.UseShotgunAnimation, valOn, valOff);

        // This is reached only when the view is visible, after all the text has been rewritten.
        this.IsDirty = true;
    }
    
    /// <summary>
    /// The text has the form "&lt;localized key&gt;: ON" or "&lt;localized key&gt;: OFF". A null
    /// button is skipped without any error.
    /// </summary>
    private void RefreshToggleText(XUiC_SimpleButton button, string baseTextKey, bool state, string onText, string offText)
    {
        if (button != null)
        {
            button.Text = $"{Localization.Get(baseTextKey)}: {(state ? onText : offText)}";
        }
    }

    /// <summary>
    /// A press handler is attached only if the button exists, so a missing widget never throws
    /// here.
    /// </summary>
    private void Subscribe(XUiC_SimpleButton button, XUiEvent_OnPressEventHandler handler)
    {
        if (button != null) button.OnPressed += handler;
    }

    /// <summary>
    /// Each press writes the inverse of the current value and then refreshes the whole window, not
    /// just this button. Because the getter runs at press time, a press after Restore Defaults
    /// flips the value that was just reset.
    /// </summary>
    private void SubscribeToggle(XUiC_SimpleButton button, Func<bool> getter, Action<bool> setter)
    {
        if (button != null) button.OnPressed += (s, a) => { setter(!getter()); RefreshUI(); };
    }

    /// <summary>
    /// Called with no argument, this flips logging on or off. Restore Defaults passes false
    /// instead, which forces it off.
    /// </summary>
    private void OnPress_ToggleLogging(XUiController sender, int args)
    {
        DamageController.ToggleVerboseLogging();
        RefreshUI();
    }

    private void OnPress_RestoreDefaults(XUiController sender, int args)
    {
        // ResetAll must run first so that ApplyScale below and the RefreshUI at the end read the
        // reset values.
        DNSettings.ResetAll();

        RectTransform root = DamageHUD.GetRectTransform();
        if (root != null)
        {
            // The overlay goes back to its default anchored position. This value is only applied
            // to the transform and is not written to HudPosX or HudPosY here.
            root.anchoredPosition = new Vector2(DamageNumbersConfig.DefaultHudPositionX, DamageNumbersConfig.DefaultHudPositionY);
            // The scale is reapplied only when the HUD transform exists. Without it, only the
            // stored settings change.
            DamageHUD.ApplyScale();
        }

        // The default must stay the same as the "(Default 1.5s)" text in RefreshUI's merge window
        // label.
        DamageController.UniversalMergeWindow = DamageNumbersConfig.DefaultUniversalMergeWindow;
        // Unlike the logging button, which flips the state, this always leaves verbose logging off
        // no matter what it was before.
        DamageController.ToggleVerboseLogging(false);
        RefreshUI();
    }

    private void OnPress_ShowTest(XUiController sender, int args)
    {
        // No refresh is needed here because no setting changes.
        DamageController.ShowTestDisplay();
    }

    private void NudgePosition(float x, float y)
    {
        // If the HUD transform is not available, the press does nothing: the position is not moved
        // and not saved.
        RectTransform root = DamageHUD.GetRectTransform();
        if (root != null)
        {
            root.anchoredPosition += new Vector2(x, y);
            // The settings store the resulting absolute position, not the delta, so a saved
            // position matches what the label shows.
            DNSettings.HudPosX = root.anchoredPosition.x;
            DNSettings.HudPosY = root.anchoredPosition.y;
            RefreshUI();
        }
    }

    private void AdjustMergeWindow(float delta)
    {
        // The value is clamped before rounding. From 4.95, a step of +0.1 gives 5.05, which clamps
        // to 5.0. From 0.15, a step of -0.1 gives 0.05, which clamps to 0.1.
        float newVal = Mathf.Clamp(DamageController.UniversalMergeWindow + delta, 0.1f, 5.0f);
        // Rounding to two decimals removes float drift from repeated 0.1 steps. For example, 1.5 +
        // 0.1 may come out as 1.5999999, and rounding stores 1.6.
        DamageController.UniversalMergeWindow = (float)Math.Round(newVal, 2);
        // The live value and the stored setting are kept identical, so both always hold the
        // clamped, rounded number.
        DNSettings.MergeWindow = DamageController.UniversalMergeWindow;
        RefreshUI();
    }

    private void AdjustHudScale(float delta)
    {
        // The range is 0.2 to 3.0 with no rounding, so small float drift from repeated 0.05 steps
        // can build up. The F0 percentage label hides it.
        DNSettings.HudScale = Mathf.Clamp(DNSettings.HudScale + delta, 0.2f, 3.0f);
        // The new scale is applied to the HUD at once instead of waiting for the window to close.
        DamageHUD.ApplyScale();
        RefreshUI();
    }

    private void AdjustFloatyScale(float delta)
    {
        // The lower bound of 0.1 is below the HUD scale's 0.2. Only the stored value changes here;
        // nothing is applied to the HUD in this method.
        DNSettings.FloatyScale = Mathf.Clamp(DNSettings.FloatyScale + delta, 0.1f, 3.0f);
        RefreshUI();
    }
}
