/*
 * Holds scene references for the ramp diagnostic panel. These cover the scanner picker, the
 * start-diagnostic info, cost, duration and button, and the running-diagnostic timer with speed-up
 * controls.
 */
using UnityEngine;
using UnityEngine.UI;
public class UI_C_VehicleOnRampPanel_Diagnostic : MonoBehaviour
{
 public GameObject Diagnostic_Panel;
 public GameObject DiagnosticScannerSelect_ScrollView;
 public Transform DiagnosticScannerSelect_ScrollView_Content;
 public GameObject prefab_DiagnosticScannerBox;
 public Text txt_StartDiagnostic_InfoBox;
 public Button btn_StartDiagnostic;
 public Text txt_StartDiagnostic_EnergyCost;
 public Text txt_StartDiagnostic_Duration;
 public Image img_StartDiagnostic_Scanner;
 public Image img_StartDiagnostic_EnergyCost;
 public Image img_StartDiagnostic_Duration;

 /// <summary>
 /// The fields from here down serve a running diagnostic; the ones above serve choosing a scanner
 /// and starting one.
 /// </summary>
 public GameObject RunningDiagnosticContainer;
 public GameObject RunningDiagnosticSpeedUpPanel;
 public Image img_RunningDiagnosticImage;
 public Text txt_DiagnosticScannerName;
 public Text txt_RunningDiagnosticTimer;
 public Text txt_SpeedUpValue;
 public Text txt_ReduceValue;
 public Text txt_SpeedUpTimer;
 public Button btn_ReduceDiagnosticTime;
}
