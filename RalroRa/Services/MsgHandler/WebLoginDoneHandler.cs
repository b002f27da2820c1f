namespace RalroRa.Services.MsgHandler
{
    //网页登录完成
    class WebLoginDoneHandler : MessageHandler
    {
        /// <summary>
        /// MainWindow's update thread takes down the loading overlay once this is set.
        /// </summary>
        public override void HandleMsg(Model.MessageEvent msg)
        {
            App.Isweblogindone = true;
        }
    }
}
