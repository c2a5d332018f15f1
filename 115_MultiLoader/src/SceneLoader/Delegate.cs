/*
 * Declares the callback signatures the scene loader uses for file paths, loaded scenes, progress
 * and textures.
 */
using UnityEngine;




namespace MultiLoader.SceneLoader
{
    public delegate void GetFileFinish(string path);

    public delegate void LoadSceneFinish(GarreLor.ResLoaderData data);

    public delegate void OnProgress(float progress);


    public delegate void GetTextureFinish(Texture texDic);


}
