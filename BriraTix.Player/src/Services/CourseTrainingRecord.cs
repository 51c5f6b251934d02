/*
 * Builds the XML training record written when a course playback ends, and saves it to disk.
 * BuildTrainingRecord first copies its arguments into fields. Private helpers then read those
 * fields to produce the course, question, player, facilitator and per-student parts of the record.
 * Each student's grade also goes out as a pass/fail event. CreateTrainingRecordElements puts the
 * parts under one TrainingRecord root. CreateXmlAndWriteTrainingRecord saves that root under a
 * name built from the time captured in the last BuildTrainingRecord call, so it must run after
 * that call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Xml.Linq;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Events;
using BriraTix.Core.Interface;
using BriraTix.Player.Model;
using Alchemy.WebView.Models;
using Prism.Events;

namespace BriraTix.Player.Services
{
    public class CourseTrainingRecord : ICourseTrainingRecord
    {
        private readonly ICustomLogger _customLogger;
        private readonly IEventAggregator _eventAggregator;
        private ObservableCollection<KeyValuePair<string, string>> _localesList;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly IQuatetroRegistry _quatetroRegistry;
        /// <summary>
        /// Except for the injected services, these fields are overwritten on every
        /// BuildTrainingRecord call and read by the private helpers. An instance therefore holds
        /// only the state of its most recent build, and two builds must not overlap on one
        /// instance.
        /// </summary>
        private bool _biSendAnswers;
        private IList<IPlylist> _coursePlaybackList;
        private CourseReportModel _courseReport;
        private IPlylist _currentCourse;
        private int _currentPlaybackIndex;
        /// <summary>
        /// Captured once per build and used for both the course end time and the saved file name,
        /// so the file name matches the recorded end time to the second.
        /// </summary>
        private DateTime _dateTime;
        private ICourseRepository _courseRepository;
        private ITestRepository _testRepository;
        private bool _overWriteUserScore;
        private ITrainingRecord _trainingRecord;
        private readonly IXmlLinq _xmlLinq;

        public CourseTrainingRecord(
            ICustomLogger customLogger,
            IEventAggregator eventAggregator,
            IQuatetroRegistry quatetroRegistry,
            IQuatetroConfig quatetroConfig,
            ITestRepository testRepository,IXmlLinq xmlLinq
        )
        {
            _customLogger = customLogger;
            _eventAggregator = eventAggregator;
            _quatetroRegistry = quatetroRegistry;
            _quatetroConfig = quatetroConfig;
            _testRepository = testRepository;
            _xmlLinq = xmlLinq;
        }

        /// <summary>
        /// Helpers called from the initializer read _currentCourse, _courseReport,
        /// _coursePlaybackList and the flags, so every field assignment above it must come first.
        /// currentPlaybackIndex must point into coursePlaybackList.
        /// </summary>
        public ITrainingRecord BuildTrainingRecord(
            CourseReportModel courseReport,
            IList<IPlylist> coursePlaybackList,
            int currentPlaybackIndex,
            EndOfCourseStatus status,
            bool overWriteUserScore,
            bool biSendAnswers,
            IDbUser facilitator,
            ICourseRepository courseRepository,
            ObservableCollection<KeyValuePair<string, string>> localeslist,
            string playmode
        )
        {
            _dateTime = GetDateTimeNow();
            _courseRepository = courseRepository;
            _courseReport = courseReport;

            _coursePlaybackList = coursePlaybackList;
            _currentPlaybackIndex = currentPlaybackIndex;
            _currentCourse = _coursePlaybackList[_currentPlaybackIndex];
            // Writes the end time onto the playlist entry itself, so anyone else holding that list
            // sees it too; EndTime below reads it back from the entry.
            _currentCourse.CourseEndTime = _dateTime.ToString("yyyy-MM-dd HH:mm:ss");
            _overWriteUserScore = overWriteUserScore;
            _biSendAnswers = biSendAnswers;
            _localesList = localeslist;
            _trainingRecord = new TrainingRecord
            {
                DateTimeStamp = GetDateTimeStamp(),
                PlayerInfo = TrainingRecord_PlayerInfo(),
                CourseInfo = TrainingRecord_CourseInfo(_currentCourse.CourseType),
                QuestionInfo = TrainingRecord_QuestionInfo(_currentCourse.CourseType),
                FacilitatorInfo = TrainingRecord_FacilitatorInfo(facilitator),
                Locale = GetLocale()
            };

            // If the locale key is not in the list, FirstOrDefault returns a default KeyValuePair
            // whose Value is null, and the Language element is written empty.
            _trainingRecord.Language = _localesList.FirstOrDefault(p => p.Key == _trainingRecord.Locale).Value;
            _trainingRecord.SubtitlesLanguage = GetSubtitleLanguage();
            // XElement escapes the text when the record is written.
            _trainingRecord.Worksite = _quatetroConfig.getConfigValue("//webservices//location");
            _trainingRecord.StartTime = _currentCourse.CourseStartTime;
            _trainingRecord.EndTime = _currentCourse.CourseEndTime;
            // Convert.ToInt32 turns a null value into 0 and throws FormatException on text that is
            // not a whole number.
            _trainingRecord.RemoteType =
                Convert.ToInt32(_quatetroConfig.getConfigValue("//training_module//clicker_type"));
            // GetPlayMode reads RemoteType for clicker playback, so this assignment must stay
            // after the one above.
            _trainingRecord.Playmode = GetPlayMode(playmode);
            _trainingRecord.StudentInfo = new List<XElement>();

            // Students are numbered from 1 in the order of courseReport.Users, and each one
            // publishes a pass/fail event as it is built.
            for (var i = 0; i < courseReport.Users.Count; ++i)
            {
                var studentInfoXElement = TrainingRecord_StudentInfo(courseReport.Users[i], i + 1,
                    _currentCourse.CourseType, status, _courseReport.ReportQuestionGroups);
                _trainingRecord.StudentInfo.Add(studentInfoXElement);
            }

            return _trainingRecord;
        }

        /// <summary>
        /// Any exception, including failures to create the folder or save the file, is logged and
        /// not rethrown, so the caller is not told that writing failed.
        /// </summary>
        public void CreateXmlAndWriteTrainingRecord(EndOfCourseStatus status, XElement tr)
        {
            try
            {
                string dataLocation;
                // Incomplete sessions go to QUATETRO_INCOMPLETE only when self-service mode is "no".
                // In self-service mode, incomplete sessions are saved to QUATETRO_DATA with the
                // rest.
                if (status == EndOfCourseStatus.Incomplete &&
                    _quatetroConfig.getConfigValue("//training_module//selfservice_mode").Equals("no",
                        StringComparison.InvariantCultureIgnoreCase))
                {
                    dataLocation = System.IO.Path.Combine(_quatetroRegistry.DataLocation, "QUATETRO_INCOMPLETE");
                }
                else
                {
                    dataLocation = System.IO.Path.Combine(_quatetroRegistry.DataLocation, "QUATETRO_DATA");
                }

                //if the data folder does not exist then create it
                if (!System.IO.Directory.Exists(dataLocation))
                {
                    System.IO.Directory.CreateDirectory(dataLocation);
                }

                //build file name for raw xml
                string filename = System.IO.Path.Combine(dataLocation, _dateTime.ToString("yyyyMMddHHmmss") + ".xml");
                _xmlLinq.SaveXml(tr, filename);
            }
            catch (Exception e)
            {
                _customLogger.LogException(e);
            }
        }

        /// <summary>
        /// Works only from the given record, not from the fields, and fixes the order of child
        /// elements in the output. QuestionInfo is null for COMPANY courses and is left out then.
        /// StudentInfo must not be null, because the foreach would throw.
        /// </summary>
        public XElement CreateTrainingRecordElements(ITrainingRecord trainingRecord)
        {
            var trainingRecordElement = new XElement("TrainingRecord");
            trainingRecordElement.Add(trainingRecord.CourseInfo);
            trainingRecordElement.Add(trainingRecord.PlayerInfo);


            if (trainingRecord.QuestionInfo != null)
            {
                trainingRecordElement.Add(trainingRecord.QuestionInfo);
            }

            trainingRecordElement.Add(new XElement("Language", trainingRecord.Language));
            trainingRecordElement.Add(new XElement("SubtitlesLanguage", trainingRecord.SubtitlesLanguage));
            trainingRecordElement.Add(new XElement("Locale", trainingRecord.Locale));
            trainingRecordElement.Add(new XElement("DateTimestamp", trainingRecord.DateTimeStamp));
            trainingRecordElement.Add(new XElement("Worksite", trainingRecord.Worksite));
            trainingRecordElement.Add(new XElement("PlayMode", trainingRecord.Playmode));
            trainingRecordElement.Add(new XElement("StartTime", trainingRecord.StartTime));
            trainingRecordElement.Add(new XElement("EndTime", trainingRecord.EndTime));
            trainingRecordElement.Add(trainingRecord.FacilitatorInfo);

            foreach (var info in trainingRecord.StudentInfo)
            {
                trainingRecordElement.Add(info);
            }

            return trainingRecordElement;
        }

        /// <summary>
        /// Every item in locales must be an XElement, or the cast throws InvalidCastException. Each
        /// locale's text is copied into a new Locale element marked Installed="true".
        /// TrainingRecord_CourseInfo passes an empty list, so its Locales element comes out empty.
        /// </summary>
        public XElement TrainingRecord_CourseInfo_BiCreator(string name, string code, string version, string date,
            string author, string questionCount, ArrayList locales)
        {
            var courseInfo = new XElement("QuatetroModule");
            courseInfo.Add(new XElement("Version", version));
            courseInfo.Add(new XElement("Date", date));
            courseInfo.Add(new XElement("Name", name));
            courseInfo.Add(new XElement("CourseCode", code));
            courseInfo.Add(new XElement("Questions", questionCount));
            courseInfo.Add(new XElement("Author", author));

            var localeElements = new XElement("Locales");
            foreach (var info in locales)
            {
                var locale = (XElement)info;
                var localeElement = new XElement("Locale", locale.Value);
                localeElement.Add(new XAttribute("Installed", "true"));
                localeElements.Add(localeElement);
            }

            courseInfo.Add(localeElements);

            return courseInfo;
        }

        /// <summary>
        /// Writes the same element names as the builtin/creator version but leaves the unknown ones
        /// empty, so readers see one layout for every course type.
        /// </summary>
        public XElement TrainingRecord_CourseInfo_Other(string name, string code)
        {
            var courseInfo = new XElement("QuatetroModule");

            courseInfo.Add(new XElement("Version"));
            courseInfo.Add(new XElement("Date"));
            courseInfo.Add(new XElement("Name", name));
            courseInfo.Add(new XElement("CourseCode", code));
            courseInfo.Add(new XElement("Questions"));
            courseInfo.Add(new XElement("Author"));
            courseInfo.Add(new XElement("Locales"));

            return courseInfo;
        }

        /// <summary>
        /// Groups whose id contains "game" in any case are skipped, but i still counts them, so the
        /// other groups keep their positions. The question attribute is the 1-based group position
        /// and the 0-based question index: the second question of the third group is "3,1". That is
        /// the same id scheme as TrainingRecord_AssessmentQuestions_BiCreator.
        /// </summary>
        public XElement TrainingRecord_StudentAssessment_BiCreator(List<UserAnswerModel> userAnswers,
            List<ReportQuestionGroupModel> questionGroups)
        {
            var studentInfo = new XElement("AssessmentResults");
            var studentAssessmentEl = new XElement("AssessmentResult");
            studentAssessmentEl.Add(new XAttribute("type", "builtin"));
            studentAssessmentEl.Add(new XElement("Status"));

            var students = new XElement("Answers");

            for (int i = 0; i < questionGroups.Count; i++)
            {
                if (questionGroups[i].QuestionGroupId.IndexOf("game", StringComparison.InvariantCultureIgnoreCase) <
                    0)
                {
                    for (int j = 0; j < questionGroups[i].ReportQuestions.Count; j++)
                    {

                        // The learner's answers for this group, found by its id: a learner may
                        // have no answers for a group.
                        string answer;
                        try
                        {
                            // First throws when the learner has no entry for this group, and the
                            // indexer throws when that entry has fewer than j+1 questions. Either
                            // way the answer is recorded as "0".
                            answer = userAnswers.First(a => a.QuestionGroupId == questionGroups[i].QuestionGroupId).Questions[j].AnswerId;
                        }
                        catch (Exception)
                        {
                            answer = "0";
                        }


                        var studentAnswerEl = new XElement("Answer", answer);
                        studentAnswerEl.Add(new XAttribute("question", ((i + 1) + "," + j)));

                        students.Add(studentAnswerEl);
                    }
                }
            }

            studentAssessmentEl.Add(students);
            studentInfo.Add(studentAssessmentEl);

            return studentInfo;
        }

        /// <summary>
        /// Writes answers in the order the learner gave them, labelled by group id. After the loop,
        /// counter is userAnswers.Count + 1. Groups from that position on are then padded with 0,
        /// matched by position and not by id. With 5 groups and 3 answered, counter is 4 and groups
        /// at indexes 3 and 4 get a 0 answer. If there are more answers than groups, no padding is
        /// added.
        /// </summary>
        public XElement TrainingRecord_StudentAssessment_TestEval(List<UserAnswerModel> userAnswers,
            List<ReportQuestionGroupModel> questionGroups, string testId)
        {
            var studentInfo = new XElement("AssessmentResults");
            var studentAssessmentEl = new XElement("AssessmentResult");
            studentAssessmentEl.Add(new XAttribute("assessment", testId));
            studentAssessmentEl.Add(new XElement("Status"));

            var students = new XElement("Answers");

            int counter = 1;
            foreach (var answers in userAnswers)
            {
                foreach (var questions in answers.Questions)
                {
                    var studentAnswerEl = new XElement("Answer", questions.AnswerId);
                    studentAnswerEl.Add(new XAttribute("question", answers.QuestionGroupId));

                    students.Add(studentAnswerEl);
                }

                counter++;
            }

            if (userAnswers.Count != questionGroups.Count)
            {
                for (int i = counter; i <= questionGroups.Count; i++)
                {
                    var studentAnswerEl = new XElement("Answer", 0);
                    studentAnswerEl.Add(new XAttribute("question", questionGroups[i - 1].QuestionGroupId));

                    students.Add(studentAnswerEl);
                    counter++;
                }
            }

            studentAssessmentEl.Add(students);
            studentInfo.Add(studentAssessmentEl);

            return studentInfo;
        }

        /// <summary>
        /// When biSendAnswers is false, returns an Assessment element with no attributes or
        /// questions. Otherwise questionNum counts every group, including "game" groups, and i
        /// counts questions inside the group. The resulting "n,i" ids line up with the Answer
        /// elements from TrainingRecord_StudentAssessment_BiCreator.
        /// </summary>
        public XElement TrainingRecord_AssessmentQuestions_BiCreator(List<ReportQuestionGroupModel> questionGroups,
            bool biSendAnswers)
        {
            var assessmentQuestions = new XElement("Assessments");
            var assessment = new XElement("Assessment");
            assessmentQuestions.Add(assessment);

            if (!biSendAnswers)
            {
                return assessmentQuestions;
            }

            assessment.Add(new XAttribute("id", "1"));
            assessment.Add(new XAttribute("type", "regular"));

            var questions = new XElement("Questions");

            int questionNum = 1;

            foreach (var groups in questionGroups)
            {
                for (int i = 0; i < groups.ReportQuestions.Count; i++)
                {
                    var questionEl = new XElement("Question");
                    questionEl.Add(new XAttribute("id", questionNum + "," + i));
                    questionEl.Add(new XAttribute("type", "multiple-choice"));
                    if (groups.Graded)
                    {
                        // The correct answer is included only for graded groups.
                        questionEl.Add(new XAttribute("answer", groups.ReportQuestions[i].CorrectAnswerId));
                    }

                    // A bool passed to XAttribute is written as lowercase "true" or "false".
                    questionEl.Add(new XAttribute("graded", groups.Graded));
                    // Takes the first Point's text as the question text, so every report question
                    // needs at least one Point.
                    questionEl.Add(new XElement("Q", groups.ReportQuestions[i].Points[0].Text));

                    for (int j = 0; j < groups.ReportQuestions[i].Answers.Count; j++)
                    {
                        var answerEl = new XElement("A", groups.ReportQuestions[i].Answers[j].ReportText);
                        // Answer choices are numbered from 1 in list order.
                        answerEl.Add(new XAttribute("num", j + 1));
                        questionEl.Add(answerEl);
                    }

                    questions.Add(questionEl);
                }

                questionNum++;
            }

            assessment.Add(questions);
            return assessmentQuestions;
        }

        /// <summary>
        /// Emits one Question per report question, and each carries its group's id. A group with
        /// several questions therefore produces several Question elements sharing one id. No
        /// question or answer text is written.
        /// </summary>
        public XElement TrainingRecord_AssessmentQuestions_TestEval(List<ReportQuestionGroupModel> questionGroups,
            string testType)
        {
            var assessmentQuestions = new XElement("Assessments");
            var assessment = new XElement("Assessment");
            assessmentQuestions.Add(assessment);

            assessment.Add(new XAttribute("id", 1));
            assessment.Add(new XAttribute("type", testType));

            var questions = new XElement("Questions");

            foreach (var groups in questionGroups)
            {
                for (int i = 0; i < groups.ReportQuestions.Count; i++)
                {
                    var questionEl = new XElement("Question");
                    questionEl.Add(new XAttribute("id", groups.QuestionGroupId));
                    questionEl.Add(new XAttribute("graded", groups.Graded));
                    questionEl.Add(new XAttribute("type", groups.Type));
                    if (groups.Graded)
                    {
                        questionEl.Add(new XAttribute("answer", groups.ReportQuestions[i].CorrectAnswerId));
                    }

                    questions.Add(questionEl);
                }
            }

            assessment.Add(questions);
            return assessmentQuestions;
        }

        /// <summary>
        /// Returns "9" for passed and "8" otherwise. A null Active or Passed counts as false, so
        /// inactive learners and any session not Complete get "8". With a test, TEST needs a pass,
        /// EVAL needs no pass, and any other test type needs a pass on a LINKED-TEST or COMPANY
        /// course. In every test case overWriteUserScore must be false.
        /// </summary>
        public string CalculateUserGradeStatus(UserModel user, string courseTypeUpCase, EndOfCourseStatus status,
            Test test, bool overWriteUserScore)
        {
            var gradeStatus = "8"; // 9=Passed
            var passed = user.Passed == true;

            if (user.Active != true)
            {
                return gradeStatus;
            }

            if (!(status == EndOfCourseStatus.Complete))
            {
                return gradeStatus;
            }

            if (test != null)
            {
                // Compared in upper case, so the test type is matched without regard to case.
                switch (test.Type.ToUpper())
                {
                    case "TEST":
                        if (passed && !overWriteUserScore)
                        {
                            gradeStatus = "9";
                        }

                        break;
                    case "EVAL":
                        if (!overWriteUserScore)
                        {
                            gradeStatus = "9";
                        }

                        break;
                    default:
                        if ((courseTypeUpCase == "LINKED-TEST" || courseTypeUpCase == "COMPANY") &&
                            passed && !overWriteUserScore)
                        {
                            gradeStatus = "9";
                        }

                        break;
                }
            }
            else
            {
                //if company course
                if (courseTypeUpCase == "COMPANY")
                {
                    gradeStatus = "9";
                }
                else
                {
                    // Without a test, only these three course types can pass, and only when Passed
                    // is true and overWriteUserScore is false; any other type stays "8".
                    if (courseTypeUpCase == "CREATOR" || courseTypeUpCase == "BUILTIN" || courseTypeUpCase == "SCB")
                    {
                        if (passed && !overWriteUserScore)
                        {
                            gradeStatus = "9";
                        }
                    }
                }
            }

            return gradeStatus;
        }

        private string GetDateTimeStamp()
        {
            string dateTimeStamp;
            // A linked test or evaluation takes its timestamp from the course before it in the
            // playback list, or from the one two back when that earlier entry is also a linked
            // test. So a course at index 2 with its test at 3 and evaluation at 4 share the start
            // time of index 2. A linked test always follows its course, so the index is at least 1.
            if (IsLinkedTestEval(_currentCourse.CourseType))
            {
                dateTimeStamp = _coursePlaybackList[_currentPlaybackIndex - 1].CourseStartTime;
                // At index 1 there is no entry two back, so the previous entry's start time is
                // used without checking its type.
                if (_currentPlaybackIndex - 2 < 0)
                {
                    return dateTimeStamp;
                }

                if (IsLinkedTestEval(_coursePlaybackList[_currentPlaybackIndex - 1].CourseType))
                {
                    dateTimeStamp = _coursePlaybackList[_currentPlaybackIndex - 2].CourseStartTime;
                }
            }
            else
            {
                dateTimeStamp = _currentCourse.CourseStartTime;
            }

            return dateTimeStamp;
        }

        /// <summary>
        /// The comparison ignores case; a null courseType throws NullReferenceException.
        /// </summary>
        private static bool IsLinkedTestEval(string courseType)
        {
            return courseType.Equals("LINKED-TEST", StringComparison.InvariantCultureIgnoreCase) ||
                   courseType.Equals("LINKED-EVAL", StringComparison.InvariantCultureIgnoreCase);
        }

        private System.DateTime GetDateTimeNow()
        {
            // Local machine time, not UTC, so both the recorded end time and the file name follow
            // the local clock.
            return System.DateTime.Now;
        }

        private string GetLocale()
        {
            // An empty string counts as missing, the same as null, and the course's default locale
            // is used instead.
            if (!string.IsNullOrEmpty(_currentCourse.CourseLocale))
            {
                return _currentCourse.CourseLocale;
            }

            return _currentCourse.CourseDefaultLocale;
        }

        private string GetSubtitleLanguage()
        {
            // If the subtitle locale has no entry in the list, this returns null and the
            // SubtitlesLanguage element is written empty.
            return _localesList.FirstOrDefault(p => p.Key == _currentCourse.CourseSubtitleLocale).Value;
        }

        /// <summary>
        /// Clicker playback is checked first, so it wins over self-service mode. For clicker
        /// playback the mode is the numeric clicker type as text: a clicker_type of 2 gives "2".
        /// Otherwise self-service mode "yes" gives "KIOSK", and any other setting passes playmode
        /// through unchanged. A null playmode throws.
        /// </summary>
        private string GetPlayMode(string playmode)
        {
            if (playmode.Equals("clicker", StringComparison.InvariantCultureIgnoreCase))
            {
                return _trainingRecord.RemoteType.ToString();
            }

            if (_quatetroConfig.getConfigValue("//training_module//selfservice_mode")
                .Equals("yes", StringComparison.InvariantCultureIgnoreCase))
            {
                return "KIOSK";
            }

            return playmode;
        }

        public void TriggerPassFailEvent(string grade)
        {
            // Publishes true only for the grade "9"; every other value, including "8", publishes
            // false.
            _eventAggregator.GetEvent<PassFailEvent>().Publish(grade.Equals("9", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Looks up the test by report course id and course type for each student. It then grades
        /// the student, publishes the result, and builds the Student element. Course types other
        /// than BUILTIN, CREATOR and SCB that reach the assessment step read test.TestID, so they
        /// expect the lookup to return a test.
        /// </summary>
        private XElement TrainingRecord_StudentInfo(UserModel user, int userNumber, string courseType,
            EndOfCourseStatus status, List<ReportQuestionGroupModel> questionGroups)
        {
            var courseTypeUpCase = courseType.ToUpper();
            var test =
                _testRepository.GetTestByCourseIdAndCourseType(_courseReport.CourseId, courseType);


            var gradeStatus = CalculateUserGradeStatus(user, courseTypeUpCase, status, test, _overWriteUserScore);
            // The event is published before the element is built, once per student.
            TriggerPassFailEvent(gradeStatus);

            var studentListElement = new XElement("Student");
            studentListElement.Add(new XAttribute("num", userNumber));
            studentListElement.Add(new XElement("FirstName", user.FirstName));
            studentListElement.Add(new XElement("LastName", user.LastName));
            studentListElement.Add(new XElement("UniqueID", user.UserId));
            studentListElement.Add(new XElement("RemoteID", user.RemoteId));
            studentListElement.Add(new XElement("CompletionStatus", gradeStatus));

            // COMPANY students get only their identity and completion status, with no answers.
            if (courseTypeUpCase == "COMPANY")
            {
                return studentListElement;
            }

            // When answers are not being sent, only STANDALONE courses and types containing
            // "LINKED" (LINKED-TEST and LINKED-EVAL) still get an assessment section.
            if (!_biSendAnswers && courseTypeUpCase != "STANDALONE" && !courseTypeUpCase.Contains("LINKED"))
            {
                return studentListElement;
            }

            XElement studentAssessment;
            if (courseTypeUpCase == "BUILTIN" || courseTypeUpCase == "CREATOR" || courseTypeUpCase == "SCB")
            {
                studentAssessment = TrainingRecord_StudentAssessment_BiCreator(user.UserAnswers, questionGroups);
            }
            else
            {
                studentAssessment =
                    TrainingRecord_StudentAssessment_TestEval(user.UserAnswers, questionGroups, test.TestID);
            }

            studentListElement.Add(studentAssessment);

            return studentListElement;
        }

        /// <summary>
        /// The three version values come straight from the registry, with no formatting.
        /// </summary>
        private XElement TrainingRecord_PlayerInfo()
        {
            var playerInfo = new XElement("QuatetroInfo");
            playerInfo.Add(new XElement("FrameworkVersion", _quatetroRegistry.PlayerVersion));
            playerInfo.Add(new XElement("ModulesVersion", _quatetroRegistry.ModuleVersion));
            playerInfo.Add(new XElement("TemplatesVersion", _quatetroRegistry.TemplatesVersion));

            return playerInfo;
        }

        /// <summary>
        /// With no facilitator, the three elements are still written, empty, so the record keeps
        /// the same layout.
        /// </summary>
        private XElement TrainingRecord_FacilitatorInfo(IDbUser facilitator)
        {
            var facilitatorInfo = new XElement("Facilitator");
            facilitatorInfo.Add(new XElement("FirstName", facilitator == null ? "" : facilitator.FirstName));
            facilitatorInfo.Add(new XElement("LastName", facilitator == null ? "" : facilitator.LastName));
            facilitatorInfo.Add(new XElement("UniqueID", facilitator == null ? "" : facilitator.StudentNumber));

            return facilitatorInfo;
        }

        /// <summary>
        /// For BUILTIN the course code is the report's CourseId; for CREATOR and SCB it is the
        /// playlist entry's CourseCode. The Questions value is the number of question groups, not
        /// the number of questions.
        /// </summary>
        private XElement TrainingRecord_CourseInfo(string courseType)
        {
            var courseTypeUpCase = courseType.ToUpper();

            if (courseTypeUpCase == "BUILTIN" || courseTypeUpCase == "CREATOR" || courseTypeUpCase == "SCB")
            {
                var code = courseTypeUpCase == "BUILTIN" ? _courseReport.CourseId : _currentCourse.CourseCode;
                return TrainingRecord_CourseInfo_BiCreator(_courseReport.CourseName,
                    code,
                    _courseReport.CourseVersion, _courseReport.CourseDate,
                    _courseReport.CourseAuthor, _courseReport.ReportQuestionGroups.Count.ToString(),
                    new ArrayList());
            }

            return TrainingRecord_CourseInfo_Other(_courseReport.CourseName, _courseReport.CourseId);
        }

        /// <summary>
        /// Returns null for COMPANY, which CreateTrainingRecordElements then leaves out. For types
        /// other than BUILTIN, CREATOR and SCB, the test type is looked up by the playlist entry's
        /// course code.
        /// </summary>
        private XElement TrainingRecord_QuestionInfo(string courseType)
        {
            if (courseType.Equals("COMPANY", StringComparison.InvariantCultureIgnoreCase))
                return null;
            XElement questioninfo;
            if (courseType.Equals("BUILTIN", StringComparison.InvariantCultureIgnoreCase) ||
                courseType.Equals("CREATOR", StringComparison.InvariantCultureIgnoreCase) ||
                courseType.Equals("SCB", StringComparison.InvariantCultureIgnoreCase))
            {
                questioninfo =
                    TrainingRecord_AssessmentQuestions_BiCreator(_courseReport.ReportQuestionGroups, _biSendAnswers);
            }
            else
            {
                var testType =
                    _testRepository.GetTestTypeByCourseIdAndCourseType(_currentCourse.CourseCode, courseType);


                questioninfo =
                    TrainingRecord_AssessmentQuestions_TestEval(_courseReport.ReportQuestionGroups, testType);
            }

            return questioninfo;
        }
    }
}
