using IXTEVIO.Models;

// A popup without a script of its own; OnTweenFinished is called once it has been shown or hidden
public class Popups : DXPopup
{
    public override void Show(bool addToStack = false)
    {
        base.Show(addToStack);
        OnTweenFinished();
    }

    public override void Hide()
    {
        base.Hide();
        OnTweenFinished();
    }

    public virtual void OnTweenFinished()
    {
    }
}
