/*
 * Geometry helpers: barycentric weights of a point against a triangle, and an in-place clamp for
 * any comparable type.
 */
using System;
using UnityEngine;

//重心坐标计算u,v为重心系数
public class CameraUtils
{
    /// <summary>
    /// Solves p - a = v(b - a) + w(c - a) through dot products, so u + v + w = 1; p = a gives u 1,
    /// v 0 and w 0. The weights rebuild p only when it lies in the triangle's plane, and a
    /// degenerate triangle makes denom zero.
    /// </summary>
    public static void Barycentric(Vector3 p, Vector3 a, Vector3 b, Vector3 c, out float u, out float v, out float w)
    {
        Vector3 v0 = b - a, v1 = c - a, v2 = p - a;
        float d00 = Vector3.Dot(v0, v0);
        float d01 = Vector3.Dot(v0, v1);
        float d11 = Vector3.Dot(v1, v1);
        float d20 = Vector3.Dot(v2, v0);
        float d21 = Vector3.Dot(v2, v1);
        float denom = d00 * d11 - d01 * d01;
        v = (d11 * d20 - d01 * d21) / denom;
        w = (d00 * d21 - d01 * d20) / denom;
        u = 1.0f - v - w;
    }
    /// <summary>
    /// Clamps value into [low, high] in place. low is checked first, so if low exceeds high a small
    /// value ends at low.
    /// </summary>
    public static void LimitRange<T>(T low, ref T value, T high) where T : System.IComparable
    {
        if (value.CompareTo(low) < 0) value = low;
        else if (value.CompareTo(high) > 0) value = high;
    }
}
