namespace live2d.framework
{
    /// <summary>
    /// Platform hooks the Live2D framework uses to load files, models and textures and to write log
    /// output.
    /// </summary>
    public interface IPlatformManager
    {
        // load a file specified by a path
        byte[] loadBytes(string path);

        // load a file specified by a path as a string
        string loadString(string path);

        // make a model specified by a path
        ALive2DModel loadLive2DModel(string path);

        // read texture for a model
        void loadTexture(ALive2DModel model, int no, string path);

        // log
        void log(string txt);
	}
}
