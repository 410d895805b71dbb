// Stand-in for PlayMaker's action attributes and ActionCategory: editor hints only, kept so the actions compile.
using System;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Holds only four of PlayMaker's categories, and the attribute constructors drop their
    /// arguments, which PlayMaker keeps.
    /// </summary>
    public enum ActionCategory
    {
        Animation,
        Gameplay,
        Logic,
        Math
    }

    public class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(ActionCategory category)
        {
        }

        public ActionCategoryAttribute(string category)
        {
        }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text)
        {
        }
    }

    public class RequiredFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class CheckForComponentAttribute : Attribute
    {
        public CheckForComponentAttribute(Type type)
        {
        }
    }

    public class HasFloatSliderAttribute : Attribute
    {
        public HasFloatSliderAttribute(float min, float max)
        {
        }
    }
}
