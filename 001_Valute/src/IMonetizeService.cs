/*
 * Contract for a rewarded video ad service: app and unit ids, Init, LoadVideo and ShowVideo,
 * loaded and completed flags, and events reporting load, failure, completion, non-completion and
 * clicks.
 */
using System;

namespace Valute
{
    public interface IMonetizeService
    {
        string AppId { get; set; }
        string UnitId { get; set; }

        void Init();

        void LoadVideo();

        bool VideoIsLoaded { get; }

        void ShowVideo();

        bool VideoIsCompleted { get; }

        bool IsTesting { get; set; }

        bool IsRewarded { get; set; }
        event EventHandler<EventArgs> AdVideoLoaded;

        event EventHandler<EventArgs> AdVideoFailedReceived;

        event EventHandler<EventArgs> AdVideoCompleted;

        event EventHandler<EventArgs> AdVideoNotCompleted;

        event EventHandler<EventArgs> AdVideoClicked;

    }
}
