/*
 * Receives played frames and copies their pixels into the texture supplied through TextureUpdate.
 * Frames with no size, or with a size different from the texture, are skipped. onTextureUpdate
 * fires after each frame that passes the size checks.
 */
using UnityEngine;
using System;



namespace SmashPlayer.Src.Core.Video
{
    public class VideoPacketProcessor : IVideoPacketEventDispatcher,ITextureUpdate
    {
		public Texture2D texture
		{
			get;
			private set;
		}


		public System.Action onTextureUpdate;
	

		public void TextureUpdate (Texture2D texture)
		{
			this.texture = texture;
		}


		public void OnPlayed(VideoPacket packet)
        {
           
            SetTexture(packet);
		
        }

		public void SetTexture (VideoPacket packet)
		{
            if (texture != null)
            {
                if (packet.width <= 0 || packet.height <= 0)
                {
                    return ;
                }
                // Skipping on size mismatch keeps LoadRawTextureData from getting a buffer of the
                // wrong length.
                if (texture.width != packet.width || texture.height != packet.height)
                {
                    return ;
                }

                if (packet.buffer != null)
                {
                    texture.LoadRawTextureData(packet.buffer);
                    // Apply uploads the loaded bytes to the GPU; without it, the new pixels would
                    // not be shown.
                    texture.Apply();
                }
                if (this.onTextureUpdate != null)
                    this.onTextureUpdate();                              
            }
		}

        public void OnReceived(VideoPacket packet)
        {

        }

        public void OnRemoved(VideoPacket packet)
        {

        }
    }

}
