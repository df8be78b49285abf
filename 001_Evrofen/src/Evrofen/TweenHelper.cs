/*
 * Coroutine tweens driven by Time.deltaTime: each step turns elapsed time into a normalized t in
 * [0,1], maps it through a caller-supplied function and passes the value to a feedback callback,
 * which ends the tween by returning true. FromToEnumerator runs one curve, while UpDownEnumarator
 * runs an up curve and then a down curve, each over its own duration. The remaining methods bend a
 * straight path with a sine or cosine wave and can serve as the tween functions.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Evrofen
{
    public class TweenHelper
    {
        //----------------------------------------------------------------------
        public static IEnumerator FromToEnumerator<T>(float time, TweenLoopType loopType
            , Func<float, T> tweenValue, Func<T, bool> feedback, Action complete = null)
        {
            float currentTime = 0f;
            float timeDirection = 1f;
            bool stop = false;
            do
            {
                // Clamping lands exactly on 0 or time, which the equality test below relies on;
                // for example, time 1 and deltaTime 0.3 give t 0.3, 0.6, 0.9, then 1.0.
                currentTime = Mathf.Clamp(currentTime + timeDirection * Time.deltaTime, 0f, time);
                float t = currentTime / time;

                T value = tweenValue(t);

                // Returning true ends the tween, but complete runs only when a Once tween reaches
                // its end, whatever feedback returned.
                stop = feedback(value);

                // End points do not yield, so the reset or reversal is applied and a further step
                // is computed in the same frame; feedback sees both the end value and the next
                // value.
                if (currentTime == time || currentTime == 0f)
                {
                    switch (loopType)
                    {
                        case TweenLoopType.Once:
                            stop = true;
                            if (complete != null)
                            {
                                complete();
                            }
                            break;
                        case TweenLoopType.Loop:
                            currentTime = 0f;
                            break;
                        case TweenLoopType.PingPong:
                            // PingPong never stops by itself; only feedback returning true ends
                            // it.
                            timeDirection = -timeDirection;
                            break;
                    }
                }
                else
                {
                    yield return null;
                }

            } while (!stop);
        }

        //----------------------------------------------------------------------
        public static IEnumerator UpDownEnumarator<T>(float upTime, float downTime, TweenLoopType loopType
            , Func<float, T> tweenUp, Func<float, T> tweenDown, Func<T, bool> feedback, Action complete = null)
        {
            float currentTime = 0f;
            // direction picks the curve (up or down), while timeDirection says whether time within
            // that curve runs forward or backward.
            float direction = 1f;
            float timeDirection = 1f;
            bool stop = false;
            float targetTime = upTime;

            Func<float, T> currentTweenUp = tweenUp;
            Func<float, T> currentTweenDown = tweenDown;
            do
            {
                currentTime = Mathf.Clamp(currentTime + timeDirection * Time.deltaTime, 0f, targetTime);
                float t = currentTime / targetTime;

                T value = direction > 0f ? currentTweenUp(t) : currentTweenDown(t);

                stop = feedback(value);

                // PingPong runs in this order: up forward, down forward, down backward, up
                // backward, then up forward again; each branch below handles one of these
                // transitions.
                if (currentTime == targetTime || currentTime == 0f)
                {
                    if (direction > 0f && timeDirection < 0f)
                    {
                        timeDirection = 1f;
                    }
                    else if (direction > 0f)
                    {
                        // Up has finished forward, so the down curve starts from t 0.
                        direction = -direction;
                        targetTime = downTime;
                        currentTime = 0f;
                    }
                    else
                    {
                        switch (loopType)
                        {
                            case TweenLoopType.Once:
                                stop = true;
                                if (complete != null)
                                {
                                    complete();
                                }
                                break;
                            case TweenLoopType.Loop:
                                currentTime = 0f;
                                direction = 1f;
                                targetTime = upTime;
                                break;
                            case TweenLoopType.PingPong:
                                if (timeDirection > 0f)
                                {
                                    timeDirection = -1f;
                                }
                                else
                                {
                                    direction = 1f;
                                    targetTime = upTime;
                                    // Down played backward has reached 0, so play continues with
                                    // up backward from its end at t 1.
                                    currentTime = upTime;
                                }
                                break;
                        }
                    }
                }
                else
                {
                    yield return null;
                }

            } while (!stop);
        }

        public static Vector2 Sinusoidal(Vector2 from, Vector2 to, float amplitude, float peaks, float t)
        {
            float dist = (to - from).magnitude;
            // normX and normY are the path direction with y negated, so the offset is along the
            // direction turned 90 degrees counterclockwise; for example, from (0,0) to (10,0) with
            // amplitude 2, peaks 1 and t 0.25 gives (2.5, 2).
            float normX = (to.x - from.x) / dist;
            float normY = (from.y - to.y) / dist;
            float distCovered = t * dist;
            float sinus = amplitude * Mathf.Sin(2f * Mathf.PI * peaks * t);
            Vector2 result = from;
            result.x = from.x + normX * distCovered + normY * sinus;
            result.y = from.y - normY * distCovered + normX * sinus;
            return result;
        }
        public static Vector2 Cosinusoidal(Vector2 from, Vector2 to, float amplitude, float peaks, float t)
        {
            float dist = (to - from).magnitude;
            float normX = (to.x - from.x) / dist;
            float normY = (from.y - to.y) / dist;
            float distCovered = t * dist;
            // Cosine starts at full amplitude, so at t 0 the point is offset from "from" by the
            // amplitude instead of lying on it.
            float cosin = amplitude * Mathf.Cos(2f * Mathf.PI * peaks * t);
            Vector2 result = from;
            result.x = from.x + normX * distCovered + normY * cosin;
            result.y = from.y - normY * distCovered + normX * cosin;
            return result;
        }

        public static Vector3 Sinusoidal(Vector3 from, Vector3 to, Vector3 axis, float amplitude, float peaks, float t)
        {
            // Vector3.Lerp clamps t to [0,1] but the wave uses t unclamped; axis is not
            // normalized, so its length scales the amplitude.
            Vector3 pos = Vector3.Lerp(from, to, t);
            return pos + axis * amplitude * Mathf.Sin(2f * Mathf.PI * peaks * t);
        }
        public static Vector3 Cosinusoidal(Vector3 from, Vector3 to, Vector3 axis, float amplitude, float peaks, float t)
        {
            Vector3 pos = Vector3.Lerp(from, to, t);
            return pos + axis * amplitude * Mathf.Cos(2f * Mathf.PI * peaks * t);
        }
    }
}
