namespace BelraBex
{
    /// <summary>
    /// Why a save was refused: the message to show and the caption (the screen or area it
    /// belongs to). Save methods hand it back through their out error parameter.
    /// </summary>
    public class ValidationError<TMessage, TCaption>
    {
        public TMessage Message { get; private set; }
        public TCaption Caption { get; private set; }

        public ValidationError(TMessage pMessage, TCaption pCaption)
        {
            Message = pMessage;
            Caption = pCaption;
        }
    }
}
