/*
 * Builds Shoe components by instantiating the Shoe prefab from ShoeMaster's data asset bundle,
 * setting its style, sex and age, and then initializing it. The synchronous path uses Load and
 * Init. The asynchronous path chains LoadAsync and Init_Async inside an observable that emits the
 * single shoe and then completes.
 */
using UnityEngine;
using System;
using CommonUtility;
using UniRx;

namespace ShoeCore
{
    /// <summary>
    /// 鞋工厂 用来生产鞋 和 子组件
    /// </summary>
    public class ShoeFactory
    {
        public static Shoe CreateShoe(Shoe.Style style = Shoe.Style.Default, Shoe.Sex sex = Shoe.Sex.Woman, Shoe.Age age = Shoe.Age.Young)
        {
            // Load opens the ShoeData bundle on first use, so this call may read it from disk.
            var shoe = GameObject.Instantiate(ShoeMaster.singleton.Load<GameObject>("Shoe")).GetComponent<Shoe>();
            shoe.style = style;
            shoe.sex = sex;
            shoe.age = age;
            // Style, sex and age are assigned before Init runs.
            shoe.Init();
            return shoe;
        }
        /// <summary>
        /// Creates the shoe Async
        /// </summary>
        /// <returns>The shoe_ async.</returns>
        /// <param name="style">Style.</param>
        /// <param name="sex">Sex.</param>
        /// <param name="age">Age.</param>
        public static IObservable<Shoe> CreateShoe_Async(Shoe.Style style = Shoe.Style.Default, Shoe.Sex sex = Shoe.Sex.Woman, Shoe.Age age = Shoe.Age.Young)
        {
            // Nothing is loaded until a subscriber arrives, and each subscription instantiates a
            // separate shoe.
            return Observable.Create<Shoe>(observer =>{
                ShoeMaster.singleton.LoadAsync<GameObject>("Shoe")
                .Subscribe(prefab =>{
                    var shoe = GameObject.Instantiate(prefab).GetComponent<Shoe>();
                    shoe.style = style;
                    shoe.sex = sex;
                    shoe.age = age;
                    // The shoe is emitted only once Init_Async reports it, and the sequence
                    // completes immediately afterwards.
                    shoe.Init_Async().Subscribe(shoe1 => {
                        observer.OnNext(shoe1);
                        observer.OnCompleted();
                    });

                });
                return observer as IDisposable ?? Disposable.Empty;
            });
        }
        public static Shoe CreateShoe(string xml)
        {
            return null;
        }
        public void SerializeShoe(Shoe shoe)
        {

        }

    }
}
