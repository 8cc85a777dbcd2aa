/*
 * Contract for one wizard page: a one-time Init tracked by InitCalled, plus Next/Back button state
 * and click handlers.
 */
namespace ZaltaVel.Setup
{
    public interface ISetupCtrl
    {
        bool InitCalled { get; }
        void Init();

        bool CanLoad { get; }

        bool BtnNextVisible { get; }
        bool BtnNextEnabled { get; }
        bool BtnBackVisible { get; }
        bool BtnBackEnabled { get; }

        bool BtnNextClicked();
        bool BtnBackClicked();
    }
}
