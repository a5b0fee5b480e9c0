using UnityEngine;
using Xunit;
using static Support;

public class ContentTests
{
    [Fact]
    public void PictureIsShownAndSizedWhileNotTracked()
    {
        string output = Run("frames 1\nsend MessageReceiver onLoadPicture " + Png("p.png", 400, 200) + "\nframes 2");
        Assert.Contains("android: loadFinished(ImageView)", output);
        Near(0, 0, 0.6f, Obj("MessageReceiver").transform.localPosition);
        Near(0.390f, 1, 0.195f, Obj("MessageReceiver").transform.localScale);
        Assert.Equal(400, Obj("ImageView").GetComponent<Renderer>().material.mainTexture.width);
        Assert.Equal(200, Obj("ImageView").GetComponent<Renderer>().material.mainTexture.height);
    }
}
