/*
 * A microphone recording dialog. Create instantiates UniversalElements' popUpRecord and calls
 * Enable, which sets the title and makes the left menu's return run Disable. Record starts
 * capturing from the first microphone and turns on Update, which fills timePan and stops at
 * recordingTime. Stop ends the capture, saves a WAV file under the app's Audios folder and then
 * calls Disable. Disable passes the saved path to acceptCallback and destroys the clip and the
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace PELVIREX.UI.Dialogs
{
    public class PopUpMicrophone : MonoBehaviour
    {
        public AudioClip myClip;
        public AudioSource audioSource;
        /// <summary>
        /// Seconds. This is both the clip length passed to Microphone.Start and the limit the timer
        /// stops at.
        /// </summary>
        public int recordingTime = 10;
        /// <summary>
        /// The sample rate in Hz passed to Microphone.Start.
        /// </summary>
        public int audioFrequence = 10000;
        string actualDevice;
        AudioClip recording;
        public string fileName;
        public GameObject playGO;
        public GameObject recordGO;
        public GameObject stopGO;
        public Image timePan;
        public Text titleText;
        public Text timerText;

        string tempName;
        float timer;

        public StringMethod acceptCallback;

        public static void Create(string _title, StringMethod _acceptCallback, int siblingIndex = 0)
        {
            _title = TextTranslationModule.GetWord(_title);

            GameObject go = Instantiate(UniversalElements.Instance.popUpRecord);
            UniversalElements.ResetElementInCanvas(go.GetComponent<RectTransform>());

            go.GetComponent<PopUpMicrophone>().Enable(_title, _acceptCallback, siblingIndex);
        }

        public void Enable(string title, StringMethod _acceptCallback, int siblingIndex = 0)
        {
            titleText.text = title;
            acceptCallback = _acceptCallback;
            View_LeftMenu.Instance.SetReturnMethod(Disable);
        }

        public void Record()
        {
            recordGO.SetActive(false);
            stopGO.SetActive(true);
            Enable();
            timerText.text = "00:00";
            timer = 0;
            // Enabling the component turns on Update, which drives the timer.
            enabled = true;
        }

        private void Update()
        {
            timer += Time.deltaTime;
            timePan.fillAmount = timer / recordingTime;
            // Shows whole seconds rounded by "F0", so 7.6 becomes "00:8".
            timerText.text = "00:" + timer.ToString("F0");

            // When the limit is reached, the recording is stopped and saved. The clip was started
            // non-looping with the same length, so the capture ends there as well.
            if (timer >= recordingTime)
            {
                Stop();
                enabled = false;
            }
        }

        public void Stop()
        {
            enabled = false;
            // End must save the file before Disable, because Disable hands the path to the
            // callback and destroys the recording clip.
            End();
            Disable();
            stopGO.SetActive(false);
            playGO.SetActive(true);
        }

        public void Play()
        {
            audioSource.clip = recording;
            audioSource.Play();
        }

        public void Enable()
        {
            FindDevices();
        }

        void FindDevices()
        {
            string[] devices = Microphone.devices;

            if (devices.Length > 0)
            {
                // Only the first device is used. If it is already recording, or there are no
                // devices, nothing starts and recording keeps its previous value.
                if (!Microphone.IsRecording(devices[0]))
                {
                    actualDevice = devices[0];
                    recording = Microphone.Start(actualDevice, false, recordingTime, audioFrequence);
                }
            }
        }

        public void End()
        {
            Microphone.End(actualDevice);
            StopCoroutine("EndOfRecording");
            // The file path is persistentDataPath/Audios/<unique string>.wav.
            tempName = Path.Combine(Path.Combine(Application.persistentDataPath, "Audios"), CommonManager.GetUniqueString() + ".wav");
            AudioRecorder.Save(tempName, recording);
        }

        public void Disable()
        {
            AudioController.Instance.ClickSound();

            // The capture is ended here only if it is still running, for example when return is
            // pressed mid-recording.
            if (Microphone.IsRecording(actualDevice))
            {
                Microphone.End(actualDevice);
            }

            // The callback receives whatever tempName holds, and only End sets it.
            acceptCallback(tempName);
            Destroy(recording);
            Destroy(gameObject);
            View_LeftMenu.Instance.SetReturnMethod(null);
        }
    }
}
