namespace PriviZo.ActionComponent
{
    /// <summary>
    /// The actions the editor offers. An action's template id is the name of its value, and the default action table
    /// (DefaultAction) lists each value's number with its group and template.
    /// </summary>
    public enum ActionTypeID
    {
        None,

        // 入场
        Appear,
        FadeIn,
        FlyIn,
        BlindIn,
        BoxIn,
        CircleIn,
        RhombusIn,
        WheelIn,
        JumpIn,
        RotateIn,
        RotateMoveIn,
        ToyCar,
        EnterFade,

        // 退场
        Disappear,
        FadeOut,
        FlyOut,
        BlindsOut,
        BoxOut,
        CircleOut,
        RhombusOut,
        WheelOut,
        JumpOut,
        RotateOut,
        RotateMoveOut,
        OutFade,

        // 强调
        BoldShow,
        EnlargeShrink,
        Gyroscope,
        Flip,
        OpenText,
        Swing2D,
        Swing3D,
        TextFlowLight,
        Turntable,
        VariableTurntable,

        // 路径
        MoveUp,
        MoveDown,
        MoveLeft,
        MoveRight,
        MoveRightUp,
        MoveRightDown,

        // 效果 (the effects whose options the effect dialog sets, 072's ActionEffectHelper)
        RotateEffect,
        RotateEffect2,
        SwingEffect,
        SplitEffect,
        BreakEffect,
        FlickerEffect,
        Jump3DEffect,
        Jump3DEffect2,
        SpiralEffect,

        // The templates the effect dialog (071) tells apart: the one whose point row names an
        // enter point, and the other 3D flip whose models take the model directions with it.
        Action_Tj,
        Action_ghmcflhl,
    }
}
