namespace RyClient
{
    /// <summary>
    /// The game's network client, driven by ClientProxy each frame. Nothing here opens a
    /// connection, so there is nothing to poll or to close.
    /// </summary>
    public class NetClient
    {
        protected static NetClient mInst;

        public static NetClient Instance
        {
            get
            {
                if (mInst == null)
                {
                    mInst = new NetClient();
                }
                return mInst;
            }
        }

        public void Update(float deltaTime)
        {
        }

        public void Disconnect()
        {
            UnityEngine.Debug.Log("NetClient Disconnect");
        }
    }
}
