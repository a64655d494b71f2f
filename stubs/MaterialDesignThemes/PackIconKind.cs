// Plain stand-in for MaterialDesignThemes' PackIconKind (icon names of the MaterialDesignThemes WPF
// library). The project's code only uses the type as the value type of its Icon properties.
namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind
    {
    }
}
