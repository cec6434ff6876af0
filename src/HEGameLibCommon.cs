/*
 * Event handler signature that takes a sender object and HEGameLibEventArgs.
 */
using UnityEngine;

public delegate void HEGameLibEventHandle(object sender, HEGameLibEventArgs e);
