/*
 * Builds dynamic numbers from ItemDynamicNumberData on a page object and plays them on the frame
 * loop. A growth number counts from its start value to its end value, and each countdown style
 * ends on its end value. The clock countdown scales up to its end scale, and a dislocation number
 * stopped while hidden shows zeros when shown again. All tests in the class share the text engine
 * fixture.
 */
using PriviZo.DynamicNumber;
using PriviZo.FlyingText3D;
using Tests.FlyingText3DPlugin;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.DynamicNumbers
{
    public class DynamicNumberTests : IClassFixture<TextEngineFixture>
    {
        /// <summary>
        /// Reads the first text object under the number's root, which is the one a single-text
        /// number shows.
        /// </summary>
        static string Shown(ItemDynamicNumber number)
        {
            return number.Root.GetComponentInChildren<TextObjectInfo>().text;
        }

        [Fact]
        public void CountingNumberShowsItsStartAndCountsToItsEndOnTheFrameLoop()
        {
            var data = new ItemDynamicNumberData();
            // A 0.2 second run from 0 to 50 keeps the wait for play-over short.
            data.numberData.type = DynamicNumberType.Growth_Normal;
            data.numberData.startValue = "0";
            data.numberData.endValue = "50";
            data.numberData.time = 0.2f;
            var page = new GameObject("Page");
            // As the editor and the number's plug-in build a dynamic number.
            var number = new ItemDynamicNumber(data);
            bool over = false;
            number.onPlayOver = n => over = true;
            try
            {
                // Create shows the start value at once, before Play, and attaches a
                // NormalDynamicNumber for this type.
                number.Create(page, null);
                Assert.Equal("0", Shown(number));
                Assert.IsType<NormalDynamicNumber>(number.Root.GetComponent<PriviZo.DynamicNumber.DynamicNumber>());

                // Play switches AniState to Play immediately. The play-over callback and the Stop
                // state come only when the count finishes.
                number.Play();
                Assert.Equal(PriviZo.DynamicNumber.AnimationState.Play, number.AniState);
                ResourceServerFixture.RunFramesUntil(() => over);

                Assert.True(over);
                Assert.Equal("50", Shown(number));
                Assert.Equal(PriviZo.DynamicNumber.AnimationState.Stop, number.AniState);
            }
            finally
            {
                Object.DestroyImmediate(page);
            }
        }

        /// <summary>
        /// Each countdown style counts from 3 down to 1 in 0.05 seconds.
        /// </summary>
        [Theory]
        [InlineData(DynamicNumberType.CountDown_IMAX)]
        [InlineData(DynamicNumberType.CountDown_Shock)]
        [InlineData(DynamicNumberType.CountDown_Clock)]
        public void CountdownEndsOnItsEndValue(DynamicNumberType type)
        {
            var data = new ItemDynamicNumberData();
            data.numberData.type = type;
            data.numberData.startValue = "3";
            data.numberData.endValue = "1";
            data.numberData.time = 0.05f;
            var page = new GameObject("Page");
            var number = new ItemDynamicNumber(data);
            bool over = false;
            number.onPlayOver = n => over = true;
            try
            {
                number.Create(page, null);
                number.Play();
                ResourceServerFixture.RunFramesUntil(() => over);

                Assert.True(over);
                // All text objects are searched, since a countdown may build more than one; any of
                // them showing 1 passes.
                Assert.Contains(number.Root.GetComponentsInChildren<TextObjectInfo>(), t => t.text == "1");
            }
            finally
            {
                Object.DestroyImmediate(page);
            }
        }

        [Fact]
        public void ClockCountdownGrowsToItsEndScaleAndNoFurther()
        {
            var data = new ItemDynamicNumberData();
            data.numberData.type = DynamicNumberType.CountDown_Clock;
            data.numberData.startValue = "3";
            data.numberData.endValue = "1";
            data.numberData.endScale = 2f;
            data.numberData.time = 0.05f;
            var page = new GameObject("Page");
            var number = new ItemDynamicNumber(data);
            bool over = false;
            number.onPlayOver = n => over = true;
            // Tracks the largest x scale of any transform under the root, sampled on every frame
            // until play ends.
            float largest = 0f;
            try
            {
                number.Create(page, null);
                number.Play();
                ResourceServerFixture.RunFramesUntil(() =>
                {
                    foreach (Transform t in number.Root.GetComponentsInChildren<Transform>())
                    {
                        largest = Mathf.Max(largest, t.localScale.x);
                    }
                    return over;
                });

                Assert.True(over);
                // The range requires the scale to nearly reach the end scale of 2 and never pass
                // it by more than 0.001.
                Assert.InRange(largest, 1.9f, 2.001f);
            }
            finally
            {
                Object.DestroyImmediate(page);
            }
        }

        [Fact]
        public void DislocationNumberStoppedWhileHiddenShowsZerosWhenShownAgain()
        {
            var data = new ItemDynamicNumberData();
            data.numberData.type = DynamicNumberType.Dislocation_Normal;
            data.numberData.startValue = "0";
            data.numberData.endValue = "42";
            // A five second duration keeps the roll from 0 to 42 running through the single frame
            // before it is stopped.
            data.numberData.time = 5f;
            var page = new GameObject("Page");
            var number = new ItemDynamicNumber(data);
            try
            {
                number.Create(page, null);
                number.Play();
                PlayerLoopHost.RunFrame();
                // The page is hidden during the roll and the number stopped, as leaving a page does.
                page.SetActive(false);
                number.Stop();
                // This frame runs while the number's objects are inactive, between Stop and
                // reactivation.
                PlayerLoopHost.RunFrame();
                page.SetActive(true);
                PlayerLoopHost.RunFrame();

                // Assert.Single also requires that only one text object remains, and it must read
                // 00 rather than the end value 42.
                Assert.Equal("00", Assert.Single(number.Root.GetComponentsInChildren<TextObjectInfo>()).text);
            }
            finally
            {
                Object.DestroyImmediate(page);
            }
        }
    }
}
