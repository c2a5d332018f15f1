/*
 * Converts the current shoe into a tree of plain data classes written as LitJson text, and
 * rebuilds a shoe from such data. Saving walks each part and records its resource id and flag, its
 * material list, its non-zero blend shapes, its mesh decorators and its decals. Loading is a chain
 * of asynchronous UniRx steps: the part resources load and are instantiated onto the current shoe
 * with their materials. After a frame, each part's decorators and decals load and are placed, and
 * then the foot animation value is set. The caller learns that loading has ended through a static
 * subject that ApplyDataToShoe hands out and RefreshFootSample completes and clears, so loads that
 * overlap share one subject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;
using DecoratorCore;
using CommonUtility;
using LitJson;
using Object = UnityEngine.Object;

namespace ShoeCore
{
    /// <summary>
    /// Methods of serializer and deserialize of Shoe
    /// </summary>
    public static class ShoeSerializer
    {
        /// <summary>
        /// Completion signal shared by ApplyDataToShoe and RefreshFootSample. ApplyDataToShoe
        /// creates it when it is absent, and RefreshFootSample emits once, completes it and sets it
        /// back to null.
        /// </summary>
        private static Subject<Unit> loadSubject;

        /// <summary>
        /// Builds a ShoeData holding the shoe's current foot animation value and one ShoePartData
        /// per part, in GetAllShoePart order, then serializes it with LitJson. A part with no
        /// renderer instance still adds an entry, but that entry has only default fields.
        /// </summary>
        public static string SerializeToJson(this Shoe shoe)
        {
            ShoeData sd = new ShoeData(new List<ShoePartData>());

            sd.AnimPercet = shoe.FootAnimPercent.Value;
            shoe.GetAllShoePart().ForEach(x => sd.listShoePart.Add(x.ToPartData()));

            return JsonMapper.ToJson(sd);
        }

        /// <summary>
        /// Reads the Global_ prefixed blend shape weights, matched case-insensitively, from the
        /// first skinned renderer under the first part object. Returns null when there are no part
        /// objects. These are the shapes that ToPartData leaves out.
        /// </summary>
        private static BlendShapeData[] GetShoeDmaps(this Shoe shoe)
        {
            List<BlendShapeData> result = new List<BlendShapeData>();
            const string startWith = "Global_";
            List<GameObject> parts = shoe.GetPartsGo();

            if (parts.IsNullOrEmpty())
                return null;

            GameObject crystalLeft = parts[0];
            var render = crystalLeft.GetComponentInChildren<SkinnedMeshRenderer>();
            Mesh mesh=render.sharedMesh;
            int count = mesh.blendShapeCount;
            for (int i = 0; i < count; i++)
            {
                string blendshapeName = mesh.GetBlendShapeName(i);
                if (blendshapeName.StartsWith(startWith, StringComparison.OrdinalIgnoreCase))
                {
                    result.Add
                        (
                            new BlendShapeData
                            {
                                key = blendshapeName,
                                value = render.GetBlendShapeWeight(mesh.GetBlendShapeIndex(blendshapeName))
                            }
                        );
                }
            }
            return result.ToArray();
        }

        public static void SerializeToLocalJsonFile(this Shoe shoe, string path)
        {
            string json = SerializeToJson(shoe);
            SaveToLocalFile(json, path);
        }

        /// <summary>
        /// Returns a ShoePartData with null name, path and lists when the part has no renderer
        /// instance; on load ToLoadShoePartObject ends without a value for such an entry because
        /// its path is null. Otherwise the name, type flag, resource id and material data come from
        /// the part's edit info, which InstallPart writes back on load.
        /// </summary>
        public static ShoePartData ToPartData(this ShoePart part)
        {
            ShoePartData spd = new ShoePartData();

            if (part.partIns == null)
                return spd;

            spd.name = part.LocalName;
            spd.flag = part.seInfo.type;
            spd.path = part.seInfo.resId;
            spd.color = part.partIns.sharedMaterial.color;
            spd.listMaterial = part.seInfo.EditMaterialData;
            spd.listBlendShape = new List<BlendShapeData>();
            Mesh mesh = part.partIns.sharedMesh;
            for (int i = 0; i < mesh.blendShapeCount; i++)
            {
                float weight = part.partIns.GetBlendShapeWeight(i);
                string name = mesh.GetBlendShapeName(i);
                // Only non-zero weights are kept, and names starting with Global are skipped
                // without the ignore-case option used in GetShoeDmaps. For example, weights A=0,
                // B=35, C=0 store only B=35.
                if (weight != 0 && !name.StartsWith("Global"))
                {
                    spd.listBlendShape.Add
                        (
                            new BlendShapeData {key = name, value = weight}
                        );
                }
            }

            spd.listDecorator = new List<DecoratorData>();
            part.GetAllDeco().ForEach(x => spd.listDecorator.Add(x.ToDecoratorData()));

            spd.listDecal = new List<DecalData>();
            part.GetAllDecal().ForEach(x => spd.listDecal.Add(x.ToDecalData()));

            return spd;
        }

        /// <summary>
        /// Records the decorator's world position, forward axis, triangle index, resource id and
        /// flag. ReDecorateMesh restores each of these in the same role.
        /// </summary>
        public static DecoratorData ToDecoratorData(this Decorator_Mesh deco)
        {
            DecoratorData data = new DecoratorData();
            data.flag = deco.typeflag;
            data.path = deco.resId;
            data.position = deco.obj.position;
            data.forward = deco.obj.forward;
            data.tri = deco.m_triangleIndex;

            return data;
        }

        public static DecalData ToDecalData(this Decorator_Decal decal)
        {
            DecalData data = new DecalData();
            data.flag = decal.typeflag;
            data.path = decal.resId;
            SourceTextureInfo info = decal.GetDecalInfo();
            data.Texcoord = info.xy;
            data.tri = decal.m_triangleIndex;
            data.Alpha = info._TransVal;
            // The decal angle is stored as a rotation around Z. ApplyDecalData reads it back
            // through eulerAngles.z, which returns a value from 0 to 360, so -30 comes back as
            // 330.
            data.rotation = Quaternion.AngleAxis(info.eular, Vector3.forward);
            data.scale = info.scale;
            // Flip is packed as two bits: 1 for a negative X flip and 2 for a negative Y flip, so
            // both negative gives 3. ApplyDecalData unpacks the same values.
            if (info.flip.x < 0)
                data.flip++;
            if (info.flip.y < 0)
                data.flip += 2;  
            return data;
        }

        /// <summary>
        /// Writes the text to path as UTF-8 and replaces any existing file, because append is
        /// false.
        /// </summary>
        public static void SaveToLocalFile(string jsonStr, string path)
        {
            using (StreamWriter sw=new StreamWriter(path, false, Encoding.UTF8) )
            {
                sw.Write(jsonStr);
                sw.Close();
                sw.Dispose();
            }
        }

        /// <summary>
        /// Root of the JSON. An AnimPercet of zero makes AllFinish derive the foot animation value
        /// from blend shapes instead.
        /// </summary>
        public class ShoeData
        {
            public float AnimPercet;
            public List<ShoePartData> listShoePart;

            /// <summary>
            /// Starts with an empty part list, so an instance filled from JSON that lacks this
            /// field still has a list.
            /// </summary>
            public ShoeData()
            {
                listShoePart = new List<ShoePartData>();
            }

            public ShoeData(List<ShoePartData> ShoeParts)
            {
                listShoePart = ShoeParts;
            }
        }

        /// <summary>
        /// Per-part record. On load, name is matched against ShoePart.LocalName, and flag with path
        /// identify the resource requested from ShoeEditorUtility. The parameterless constructor
        /// leaves every list null.
        /// </summary>
        public class ShoePartData
        {
            public string name;
            public int flag;
            public string path;
            public Color color;
            public List<MaterialData> listMaterial;
            public List<BlendShapeData> listBlendShape;
            public List<DecalData> listDecal;
            public List<DecoratorData> listDecorator;

            public ShoePartData()
            {
            }

            /// <summary>
            /// Stores bLocal as flag and replaces any null list argument with an empty list, so
            /// instances built here always have four non-null lists.
            /// </summary>
            public ShoePartData(string name, int bLocal, string path, Color color = default(Color), List<DecalData> listDecal = null, List<DecoratorData> listDecorator = null, List<MaterialData> listMaterial = null, List<BlendShapeData> listBlendShape = null)
            {
                this.name = name;
                this.flag = bLocal;
                this.path = path;
                this.color = color;
                this.listMaterial = listMaterial ?? new List<MaterialData>();
                this.listBlendShape = listBlendShape ?? new List<BlendShapeData>();
                this.listDecal = listDecal ?? new List<DecalData>();
                this.listDecorator = listDecorator ?? new List<DecoratorData>();
            }
        }

        public class TextureData
        {
            public string key;
            public int flag;
            public string path;

            public TextureData()
            {
            }
        }

        public class MaterialData
        {
            public int subMeshIndex;
            public int flag;
            public string path;
            public List<TextureData> texs;
            /// <summary>
            /// Defaults to white, and keeps that value when the JSON entry has no color.
            /// </summary>
            public Color color = Color.white;

            public MaterialData()
            {
            }
        }

        /// <summary>
        /// A named blend shape weight, used both for a part's own shapes and for the Global_ list.
        /// </summary>
        public class BlendShapeData
        {
            public string key;
            public float value;

            public BlendShapeData()
            {
            }
        }

        /// <summary>
        /// Starts the load and returns at once, working on the result of CloneObjectByJson rather
        /// than on the argument. Every part resource is requested, and when all requests end, the
        /// distinct non-null objects go to OnLoadPartsFinish. The returned subject emits one Unit
        /// and completes after the part, material, decorator and decal loads finish and the foot
        /// animation value is set.
        /// </summary>
        public static IObservable<Unit> ApplyDataToShoe(ShoeData in_shoeData)
        {
            ShoeData shoeData = in_shoeData.CloneObjectByJson();
            List<IObservable<GameObject>> tasks = new List<IObservable<GameObject>>();
            List<GameObject> partObject = new List<GameObject>();

            shoeData.listShoePart.ForEach(x => tasks.Add(ToLoadShoePartObject(x)));
            // part go load finished
            Observable.WhenAll(tasks).Subscribe(go =>
                                                {
                                                    // AddIfNotExsit keeps one entry per object, so if
                                                    // the loader returns the same object for two
                                                    // entries, it is installed once.
                                                    go.Where(x => x != null)
                                                        .ToList()
                                                        .ForEach(x => CommonUtility.CommonUtility.AddIfNotExsit(partObject, x));
                                                },
                                                () => OnLoadPartsFinish(partObject, shoeData));

            // The subject always exists before RefreshFootSample can reach it, because the chain
            // passes through a one-frame wait in AfterAllPartInstantiateThen.
            return loadSubject ?? (loadSubject = new Subject<Unit>());
        }

        /// <summary>
        /// Installs the loaded parts. When every material task completes, it starts the decorator
        /// and decal stage as a micro coroutine.
        /// </summary>
        private static void OnLoadPartsFinish(List<GameObject> partObject, ShoeData shoeData)
        {
            Shoe shoe = ShoeMaster.singleton.GetCurrentShoe();

            // to instatiate all clothmesh
            List<IObservable<Unit>> matTask = InstallAllParts(partObject, shoeData.listShoePart);
            var allPart = shoe.GetAllShoePart();

            matTask.WhenAll().Subscribe(_ => { }, () =>
            {
                Observable.FromMicroCoroutine(() => AfterAllPartInstantiateThen(shoeData)).Subscribe(a => { });
            });
        }

        /// <summary>
        /// Re-applies the existing decorators on every current part first. Then, for each loaded
        /// object, it finds the part whose name ends with the object's name after
        /// RemoveCloneString, and the data entry with the same LocalName. It installs the part and
        /// collects its material task.
        /// </summary>
        private static List<IObservable<Unit>> InstallAllParts(List<GameObject> partObject, List<ShoePartData> partdatas)
        {
            Shoe shoe = ShoeMaster.singleton.GetCurrentShoe();
            shoe.GetAllShoePart().ForEach(x => x.ReDecorateAllDeco());

            List<ShoePart> bChangePart = new List<ShoePart>();
            List<IObservable<Unit>> matTasks = new List<IObservable<Unit>>();
            // Install clothmesh
            partObject.Where(x => x !=null).ToList().ForEach(x =>
            {
                ShoePart part = shoe.GetPartByEndWith(x.name.RemoveCloneString());
                ShoePartData data = partdatas.Find(y => y.name == part.LocalName);
                matTasks.Add(InstallPart(shoe, part, x, data));
                bChangePart.Add(part);
            });

            // take off default
            if (bChangePart.Count != 6)
                shoe.GetAllShoePart().Where(x => bChangePart.Find(y => y.GetType() == x.GetType()) == null).ToList()
                                .ForEach(x => shoe.TakeOffPart(x.GetType()));

            return matTasks;
        }

        /// <summary>
        /// Wears a new instance of the loaded object, not the loaded object itself, and applies the
        /// saved blend shapes. It writes the resource id and flag back into seInfo so a later
        /// SerializeToJson reports the same resource. Returns the part's material application task.
        /// </summary>
        private static IObservable<Unit> InstallPart(Shoe shoe, ShoePart part, GameObject obj, ShoePartData data)
        {
            GameObject wear = Object.Instantiate(obj);
            shoe.OnChangePart(part.GetType(), wear);
            part.ApplyBlendShape(data.listBlendShape);
            part.seInfo.resId = data.path;
            part.seInfo.type = data.flag;

            return part.OnApplyMaterials(data.listMaterial);
        }

        /// <summary>
        /// Waits one frame after the materials finish, then raises LoadNewShoeProduct. It then
        /// starts decorator and decal loading for every current part that has a data entry with the
        /// same LocalName; parts without an entry get nothing. AllFinish runs once all of those
        /// tasks end.
        /// </summary>
        private static IEnumerator AfterAllPartInstantiateThen(ShoeData shoeData)
        {
            yield return null;
            ShoeEventDispatcher.EventHappend(ShoeEventType.LoadNewShoeProduct);

            // All decorate load and finish
            List<IObservable<Unit>> partsDecoTask = new List<IObservable<Unit>>();
            Shoe shoe = ShoeMaster.singleton.GetCurrentShoe();
            shoe.GetAllShoePart()
                            .ForEach(part =>
                            {
                                ShoePartData partData = shoeData.listShoePart.Find(x => x.name == part.LocalName);
                                if (partData != null)
                                    partsDecoTask.Add(DecoratorForShoePart(partData, part));
                            });
            partsDecoTask.WhenAll().Subscribe(_ => { }, () => AllFinish(shoeData));
        }

        /// <summary>
        /// Runs two pipelines side by side, one for mesh decorators and one for decals, and each
        /// signals through its own subject. The returned observable completes only after both
        /// subjects complete, and then it disposes them.
        /// </summary>
        private static IObservable<Unit> DecoratorForShoePart(ShoePartData shoeData, ShoePart part)
        {
            return Observable.CreateSafe<Unit>(observer =>
            {
                List<KeyValuePair<GameObject, DecoratorData>> decorate = new List<KeyValuePair<GameObject, DecoratorData>>();
                List<DecoratorData> deco = new List<DecoratorData>();

                // Drops entries that are null or have no path. Decals below are filtered on path
                // only.
                if (shoeData.listDecorator != null)
                    deco = shoeData.listDecorator.Where(x => x != null && x.path != null).ToList();
                List<IObservable<KeyValuePair<GameObject, DecoratorData>>> decoTasks = new List<IObservable<KeyValuePair<GameObject, DecoratorData>>>();
                Subject<Unit> decoSubject = new Subject<Unit>();
                deco.ForEach(x => decoTasks.Add(ToLoadDecorate(x)));
                // Finally completes decoSubject once the merged loads end, whether by completion
                // or by error. The completion callback runs ReDecorateMesh before that happens.
                // With no decorators the merge completes at once, and the already completed
                // subject still reports completion when WhenAll subscribes below.
                Observable.Merge(decoTasks).Finally(() => decoSubject.OnCompleted())
                          .Subscribe(a => decorate.Add(a), 
                          () => ReDecorateMesh(decorate, part));

                List<KeyValuePair<Texture2D, DecalData>> decals = new List<KeyValuePair<Texture2D, DecalData>>();
                List<DecalData> decalDatas = new List<DecalData>();

                if (shoeData.listDecal != null)
                    decalDatas = shoeData.listDecal.Where(x => x.path != null).ToList();

                List<IObservable<KeyValuePair<Texture2D, DecalData>>> decalTasks = new List<IObservable<KeyValuePair<Texture2D, DecalData>>>();
                Subject<Unit> decalSubject = new Subject<Unit>();
                decalDatas.ForEach(x => decalTasks.Add(ToLoadDecal(x)));
                // Placing decals is only started here, as a micro coroutine that places one decal
                // per frame. So decalSubject can complete, and the part can report done, before
                // every decal has been painted.
                Observable.Merge(decalTasks).Finally(() => decalSubject.OnCompleted())
                          .Subscribe(a => decals.Add(a), 
                          () => MainThreadDispatcher.StartUpdateMicroCoroutine(RePlaceDecal(decals, part)));

                Observable.WhenAll(decoSubject, decalSubject)
                          .Subscribe(_ => { }, () =>
                          {
                              observer.OnCompleted();
                              decoSubject.Dispose();
                              decalSubject.Dispose();
                          });

                return observer.AsDisposable();
            });
        }


        /// <summary>
        /// Uses the stored AnimPercet when it is non-zero. Otherwise it derives the value with
        /// TryToGetPercent from the first part entry's blend shapes, using an empty list when that
        /// entry's list is null.
        /// </summary>
        private static void AllFinish(ShoeData shoeData)
        {
            Debug.Log("All Finish");
            float percent = 0;
            if (shoeData.AnimPercet == 0)
            {
                Debug.Log("ShoeData percent equal to 0");
                percent = TryToGetPercent(shoeData.listShoePart.Select(x => x.listBlendShape).First() ?? new List<BlendShapeData>());
            }
            else
            {
                percent = shoeData.AnimPercet;
            }
            MainThreadDispatcher.StartUpdateMicroCoroutine(RefreshFootSample(percent));
        }


        /// <summary>
        /// Returns 0 when the list is empty, when every weight is zero, or when the first non-zero
        /// weight is past index 4. Otherwise it returns the sum of the weights at indices 0 to 3,
        /// plus 100 times the index of the first non-zero weight, divided by 500.
        /// </summary>
        private static float TryToGetPercent(List<BlendShapeData> blendShape)
        {
            BlendShapeData result = blendShape.Find(x => x.value!=0);

            if (blendShape.Count==0 || result==null)
                return 0;

            if (result!=null)
            {
                var index=blendShape.IndexOf(result);
                if (index > 4)
                {
                    return 0;
                }
            }


            // Only the first five blend shapes count, and entries past the end of a shorter list
            // count as zero. Each step adds a weight when it or the next
            // one is non-zero.
            float percent = 0;
            // Both branches add the weight at i, so the loop sums indices 0 to 3. For [0, 0, 40,
            // 0, 0]: the sum is 40 and the first non-zero index is 2, giving (40 + 200) / 500 =
            // 0.48. For [0, 0, 0, 0, 60]: the sum is 0 and the index is 4, giving 400 / 500 = 0.8.
            for (int i = 0; i < 4 && i < blendShape.Count; i++)
            {
                if (i + 1 < blendShape.Count && blendShape[i + 1].value != 0)
                    percent += blendShape[i].value;
                else if (blendShape[i].value != 0)
                    percent += blendShape[i].value;
            }
            // A non-zero entry exists here, because the earlier check has already returned when
            // there is none.
            int last = blendShape.IndexOf(blendShape.First(x => x.value != 0));
            percent += (last * 100);
            Debug.Log(percent.ToString("f4").ToYellow());
            
            return percent / 500.0f;
        }

        /// <summary>
        /// Waits a frame and sets the shoe's foot animation value. It then emits and completes the
        /// shared subject and clears it, so the next ApplyDataToShoe creates a new one.
        /// </summary>
        private static IEnumerator RefreshFootSample(float percent)
        {
            yield return null;
            ShoeMaster.singleton.GetCurrentShoe().FootAnimPercent.Value = percent; ;
            loadSubject.OnNext(Unit.Default);
            loadSubject.OnCompleted();
            loadSubject = null;
        }

        /// <summary>
        /// Emits the loaded part object once. A null path completes with no value, so that entry
        /// adds no object.
        /// </summary>
        static IObservable<GameObject> ToLoadShoePartObject(ShoePartData partData)
        {
            return Observable.Create<GameObject>(observer =>
            {
                if (partData.path == null)
                {
                    observer.OnCompleted();
                    return observer.AsDisposable();
                }

                ShoeEditorUtility.GetOneResAsObserable(partData.path, partData.flag)
                                    .Subscribe(a =>
                                    {
                                        observer.OnNext((GameObject)a);
                                        observer.OnCompleted();
                                    });
                return observer.AsDisposable();
            });
        }

        /// <summary>
        /// Casts the loaded resource to Texture2D and pairs it with its data, so that placing the
        /// decal later knows where it goes.
        /// </summary>
        static IObservable<KeyValuePair<Texture2D, DecalData>> ToLoadDecal(DecalData decalData)
        {
            return Observable.CreateSafe<KeyValuePair<Texture2D, DecalData>>(observer =>
            {
                ShoeEditorUtility.GetOneResAsObserable(decalData.path, decalData.flag)
                    .Subscribe(t =>
                    {
                        Texture2D texture = (Texture2D)t;
                        observer.OnNext(new KeyValuePair<Texture2D, DecalData>(texture, decalData));
                        observer.OnCompleted();
                    });
                return observer.AsDisposable();
            });
        }

        /// <summary>
        /// Moves the loaded object to its saved position and facing before pairing it with its
        /// data. A resource that fails to load gives a null object in the pair.
        /// </summary>
        static IObservable<KeyValuePair<GameObject, DecoratorData>> ToLoadDecorate(DecoratorData decorateData)
        {
            return Observable.CreateSafe<KeyValuePair<GameObject, DecoratorData>>(observer =>
            {
                ShoeEditorUtility.GetOneResAsObserable(decorateData.path, decorateData.flag)
                    .Subscribe(obj =>
                    {
                        GameObject go = ReDecorateMesh((GameObject)obj, decorateData);
                        observer.OnNext(new KeyValuePair<GameObject, DecoratorData>(go, decorateData));
                        observer.OnCompleted();
                    });
                return observer.AsDisposable();
            });
        }

        /// <summary>
        /// Logs and returns null when the resource did not load. Otherwise it moves the object to
        /// the saved position and forward and names it after the resource path.
        /// </summary>
        static GameObject ReDecorateMesh(GameObject go, DecoratorData decorateData)
        {
            if (go == null)
            {
                Debug.LogFormat("The res flag: {0} id: {1} error".ToYellow(), decorateData.path, decorateData.flag);
                return null;
            }
            go.transform.position = decorateData.position;
            go.transform.forward = decorateData.forward;
            go.name = decorateData.path;
            return go;
        }

        /// <summary>
        /// Creates a mesh decorator on the part for each loaded object and reapplies position,
        /// forward and triangle index before FlushDecoratorPosition. It restores resId and typeflag
        /// so ToDecoratorData writes the same values again. A null decorator logs and ends the
        /// loop, which leaves the remaining entries unplaced.
        /// </summary>
        static void ReDecorateMesh(List<KeyValuePair<GameObject, DecoratorData>> decos, ShoePart part)
        {
            foreach (var kv in decos)
            {
                DecoratorData decorateData = kv.Value;
                Decorator_Type type = Decorator_Type.MESH;
                var deco = part.CreateDecorator(type, kv.Key, decorateData.position, decorateData.forward);

                if (deco == null)
                {
                    Debug.Log("the deco is null");
                    return;
                }
                deco.obj.transform.position = decorateData.position;
                deco.obj.transform.forward = decorateData.forward;
                deco.m_triangleIndex = decorateData.tri;
                deco.FlushDecoratorPosition();

                deco.resId = kv.Value.path;
                deco.typeflag = decorateData.flag;
            }
        }

        /// <summary>
        /// Places one decal per frame and skips pairs that have no data.
        /// </summary>
        static IEnumerator RePlaceDecal(List<KeyValuePair<Texture2D, DecalData>> decals, ShoePart part)
        {
            for (int i = 0; i < decals.Count; i++)
            {
                if (decals[i].Value == null)
                    continue;

                RePlaceDecal(part, decals[i].Key, decals[i].Value);
                yield return null;
            }
        }

        /// <summary>
        /// Creates the decal on the triangle that FindTriangleBelong returns for the saved index,
        /// while m_triangleIndex keeps the saved index itself. The decal is then painted at the
        /// saved texture coordinate and given its flip, scale, rotation, alpha and resource info.
        /// </summary>
        static void RePlaceDecal(ShoePart part, Texture2D texture, DecalData data)
        {
            Vector2 posVec2 = data.Texcoord;

            int triangle = part.FindTriangleBelong(data.tri);
            Decorator decorator = part.CreateDecorator(Decorator_Type.DECAL, null, Vector3.zero, Vector3.zero, triangle);
            if (decorator != null)
            {
                Decorator_Decal newDecal = decorator as Decorator_Decal;
                newDecal.m_triangleIndex = data.tri;
                
                newDecal.PaintToPart(texture, posVec2);
                newDecal.ApplyDecalData(data);
            }
        }

        /// <summary>
        /// Paints one decal source onto a material's main texture through a TextureMerger on a
        /// temporary object that is kept across scene loads. The merge target is a non-sRGB
        /// RenderTexture the same size as the current main texture, which serves as the background.
        /// </summary>
        public static void MergeTexure(SourceTextureInfo info, Material targetMat, ShoePart part)
        {
		//Merge the new decal on the part texture we have changed before
            GameObject Textureobj = new GameObject();
            Textureobj.name = "TextureCombineObj";
            Object.DontDestroyOnLoad(Textureobj);
            TextureMerger textureMerger = Textureobj.AddComponent<TextureMerger>();
            textureMerger.Init();
            RenderTexture renderTexture = new RenderTexture(new RenderTextureDescriptor(targetMat.mainTexture.width, targetMat.mainTexture.height)
            { sRGB = false });
            renderTexture.name = targetMat.mainTexture.name;
            MergeTask task = new MergeTask();
            task.TargetTexture = renderTexture;
            task.BackgroundTexture = targetMat.mainTexture;
            task.SourceTextures = new SourceTextureInfo[] { info };
            task.isNormalTexture = false;
		//A callback to assign to materials' texture2D and delete the temp texture2D we used for merge
            textureMerger.EnqueueTask(task, finalRenderTex =>
            {
                // The helper object lives until this callback runs. The new main texture is named
                // after its own instance id.
                targetMat.mainTexture = (finalRenderTex.TargetTexture).SafeCastToTexutre2D();
                targetMat.mainTexture.name = string.Format("TempRT{0}", targetMat.mainTexture.GetInstanceID());
                Object.Destroy(Textureobj);
            });
        }

        /// <summary>
        /// A flip value of 1 mirrors X, 2 mirrors Y and 3 mirrors both. Scale uses the absolute X
        /// component. Alpha is multiplied by 100, so a stored 0.5 is passed as 50.
        /// </summary>
        static void ApplyDecalData(this Decorator_Decal decal, DecalData data)
        {
            if (data.flip == 1 || data.flip == 3)
            {
                decal.OnMirrorX();
            }
            if (data.flip == 2 || data.flip == 3)
            {
                decal.OnMirrorY();
            }
            decal.OnChangeScale(Math.Abs(data.scale.x));
            decal.OnChangeRotation(data.rotation.eulerAngles.z);
            decal.OnChangeAlpha(data.Alpha * 100);
            decal.resId = data.path;
            decal.typeflag = data.flag;
        }
    }
}
