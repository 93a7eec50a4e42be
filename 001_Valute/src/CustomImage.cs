/*
 * Gives a Xamarin.Forms Image a Click event by attaching a tap recognizer that forwards each tap.
 */
using System;
using Xamarin.Forms;

namespace Valute
{
    public class CustomImage : Xamarin.Forms.Image
    {
        public delegate void ClickHandler(object sender, EventArgs e);
        public event ClickHandler Click;

        public CustomImage() : base()
        {
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += Btn_Clicked;
            GestureRecognizers.Add(tapGesture);

        }

        void Btn_Clicked(object sender, EventArgs e)
        {
            // With no subscribers the tap is ignored. Otherwise the sender and arguments pass
            // through unchanged.
            if (Click != null)
                Click(sender, e);
        }

    }
}
