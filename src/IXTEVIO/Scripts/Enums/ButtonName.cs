/*
 * Names the two input buttons, Action and Jump.
 */
namespace IXTEVIO.Enums
{
    public enum ButtonName
    {
        Action,
        Jump
    }
}
