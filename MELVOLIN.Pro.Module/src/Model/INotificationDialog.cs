namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// A short notification with a title and a message.
    /// </summary>
    internal interface INotificationDialog
    {
        string Title { get; set; }

        string Message { get; set; }

        void Show();
    }
}
