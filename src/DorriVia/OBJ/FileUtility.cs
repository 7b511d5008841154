using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace DorriVia.OBJ {
    public class FileUtility {
        /// <summary>
        /// The extension match is case-sensitive, so a file such as "model.OBJ" falls to the
        /// default branch and is stored as a texture.
        /// </summary>
        public static void LoadFileToPackage(WWW www, string fileName, ref ObjPackage objPackage) {
            switch (System.IO.Path.GetExtension(fileName)) {
                case ".obj":
                    objPackage.objBytes = www.bytes;
                    break;
                case ".mtl":
                    objPackage.mtlBytes = www.bytes;
                    break;
                case ".json":
                    ModelInfo info = new ModelInfo();
                    info = info.GetModelInfoFromJSON(www.text);
                    objPackage.modelInfo = info;
                    break;
                default:
                    try {
                        // Dictionary.Add throws when fileName is already a key, so the first file
                        // of a name is kept and later ones are only logged.
                        objPackage.textures.Add(fileName, www.bytes);
                    } catch (Exception e) {
                        Debug.LogError("Could not load texture, unknown format. Ignoring file. " + e);
                    }
                    break;
            }
        }

        public static IEnumerator GetWWWFromPath(string path, Action<WWW> callback) {
            WWW www = new WWW(path);
            yield return www;

            if (www.error != null) {
                // Releases the failed request before the variable is replaced.
                www.Dispose();
                www = new WWW("file://" + path);
                yield return www;

                if (www.error != null) {
                    Debug.LogError(www.error);
                }
            }
            callback(www);
        }

        public static IEnumerator LoadOBJFromURL(string objPath, string mtlPath, Dictionary<string, string> texturePaths, string modelInfoPath, Action<ViewObject> callback) {

            WWW objWWW = null;
            WWW mtlWWW = null;
            Dictionary<string, byte[]> textureBytes = new Dictionary<string, byte[]>();
            WWW modelInfoWWW = null;

            // An empty path skips that download entirely.
            if (!objPath.Equals(string.Empty)) {
                yield return GetWWWFromPath(objPath, (www) => {
                    if (www.error == null) {
                        objWWW = www;
                    }
                });
            }

            if (!mtlPath.Equals(string.Empty)) {
                yield return GetWWWFromPath(mtlPath, (www) => {
                    if (www.error == null) {
                        mtlWWW = www;
                    }
                });
            }

            foreach (KeyValuePair<string, string> keyValue in texturePaths) {
                yield return GetWWWFromPath(keyValue.Value, (www) => {
                    if (www.error == null) {
                        // Textures are keyed by file name only, so the keys can match names
                        // referenced in the MTL file; a later texture of the same name replaces
                        // the earlier one.
                        textureBytes[Path.GetFileName(keyValue.Key)] = www.bytes;
                    }
                });
            }

            if (!modelInfoPath.Equals(string.Empty)) {
                yield return GetWWWFromPath(modelInfoPath, (www) => {
                    if (www.error == null) {
                        modelInfoWWW = www;
                    }
                });
            }

            ViewObject viewObject = null;
            if (objWWW != null) {
                // No successful texture download means the loader gets null instead of an empty
                // dictionary.
                if (textureBytes.Count == 0) {
                    textureBytes = null;
                }

                // A missing or failed MTL is passed to the loader as null.
                GameObject loadedModel = OBJLoader.LoadOBJFile(objWWW.bytes, mtlWWW?.bytes, textureBytes, "NewModel");
                if (loadedModel != null) {
                    ModelInfo modelInfo = new ModelInfo();
                    if (modelInfoWWW != null) {
                        modelInfo = modelInfo.GetModelInfoFromJSON(modelInfoWWW.text);
                    } else {
                        // Without a model-info file, SetupGameObject receives null rather than an
                        // empty ModelInfo.
                        modelInfo = null;
                    }

                    viewObject = ObjUtility.SetupGameObject(loadedModel, modelInfo, true, true);
                }
            }
            // Null here means the OBJ path was empty, its download failed, or OBJLoader returned
            // no object.
            callback(viewObject);
        }
    }
}
