/*
 * Reads the learners marked New from the repository, and only when there is at least one, checks
 * the connection and signs in through RestSignIn. Each learner is posted on its own; a refusal is
 * logged and the loop goes on to the next, so the result counts only the accepted ones. The
 * session is closed only when this call opened it.
 */
using System;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Alchemy.RestApi.Interfaces;
using BriraTix.Core.Interface;

namespace BriraTix.Webservice.Services
{
    /// <summary>
    /// Sends the learners added on this player (marked New) to the server as unvalidated users.
    /// </summary>
    public class UploadUsers : IUploadUsers
    {
        private readonly ICustomLogger _customLogger;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly ISimpleSoap _ws;
        private readonly IAuthenticate _authenticate;
        private readonly IStudentRepository _studentRepository;
        private readonly IRestUser _restUser;
        private readonly INetConnection _netConnection;
        private readonly ITokenManager _tokenManager;

        public UploadUsers(ICustomLogger customLogger, IQuatetroConfig quatetroConfig, ISimpleSoap ws, IAuthenticate authenticate,
            IStudentRepository studentRepository, IRestUser restUser, INetConnection netConnection, ITokenManager tokenManager)
        {
            _customLogger = customLogger;
            _quatetroConfig = quatetroConfig;
            _ws = ws;
            _authenticate = authenticate;
            _studentRepository = studentRepository;
            _restUser = restUser;
            _netConnection = netConnection;
            _tokenManager = tokenManager;
        }

        /// <summary>
        /// Returns how many learners the server took; 0 when there are none, no connection or no
        /// sign-in.
        /// </summary>
        public int Upload()
        {
            // Declared outside the try so that an exception partway through still returns the
            // learners taken so far, for example 2 when the third post throws.
            var uploaded = 0;
            try
            {
                var newStudents = _studentRepository.GetNewStudents();
                // MoveNext tests for a first element without counting them all; the sequence is
                // enumerated again by the loop below.
                if (newStudents == null || !newStudents.GetEnumerator().MoveNext())
                {
                    return 0;
                }

                if (!_netConnection.CheckNetConnectivity())
                {
                    _customLogger.Log("QUATETRO tracker -- Upload Users skipped, no connection", Category.Info, Priority.Medium);
                    return 0;
                }

                var restClient = RestSignIn.CreateClient(_restUser, _ws, _quatetroConfig);
                var token = RestSignIn.SignIn(_restUser, restClient, _tokenManager, _authenticate, _quatetroConfig, out var signedIn);
                if (token == null)
                {
                    _customLogger.Log("QUATETRO tracker -- Upload Users: could not sign in to the server", Category.Exception, Priority.High);
                    return 0;
                }

                // Read once and used for every learner whose own Worksite is null or empty.
                var worksite = _quatetroConfig.getConfigValue("//webservices//location");
                foreach (var student in newStudents)
                {
                    if (_restUser.AddUnValidatedUser(restClient, token, student.FirstName, student.LastName, student.StudentNumber,
                            string.IsNullOrEmpty(student.Worksite) ? worksite : student.Worksite,
                            out _, out var statusCode, out _, out var errorResponse))
                    {
                        uploaded++;
                    }
                    else
                    {
                        // A refused learner is logged by student number and the loop continues
                        // with the next one.
                        _customLogger.Log($"QUATETRO tracker -- Upload User {student.StudentNumber} refused: {statusCode} {errorResponse?.message}", Category.Warn, Priority.Medium);
                    }
                }

                // With the manager's role token, signedIn is false and that session is left open.
                if (signedIn)
                {
                    _restUser.Logout(restClient, token, out _, out _, out _);
                }

                _customLogger.Log("QUATETRO tracker -- Upload Users. Count: " + uploaded, Category.Info, Priority.High);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }

            // Also 0 when an exception is thrown before any learner is accepted.
            return uploaded;
        }
    }
}
